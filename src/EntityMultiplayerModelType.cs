/// <summary>
/// Six spawn and simulation modes, numbered 0 to 5; NotSet, at 0, is the default value.
/// </summary>
public enum EntityMultiplayerModelType
{
	NotSet,
	MustBeSpawnedOnServerAIOnServerCollidedOnEachClient,
	MustBeSpawnedOnServerSimmedOnEachClient,
	MustBeSpawnedOnClientSimmedOnEachClient,
	MustBeSpawnedOnClientSimmedOnSpawningClient,
	MustBeSpawnedOnServerAIOnServerCollidedOnEachClientAndOnServer
}
