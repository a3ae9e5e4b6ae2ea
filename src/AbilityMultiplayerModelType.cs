/// <summary>
/// Names where an ability may be requested, processed and played back across server, local client
/// and remote clients, plus unset and not-applicable values.
/// </summary>
public enum AbilityMultiplayerModelType
{
  NotSet,
  MustBeRequestedByServerProcessOnServerPlaybackOnClients,
  MayBeRequestedByClientOrServerProcessOnServerPlaybackOnClients,
  MustBeRequestedByClientProcessOnServerPlaybackOnClients,
  PreprocessOnClientPlaybackOnServerAndRemoteClients,
  ProcessOnClientOnly,
  PreprocessOnClientOrServerPlaybackOnServerAndRemoteClients,
  NotApplicable,
}
