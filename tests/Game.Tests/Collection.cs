/*
 * Runs tests one at a time and defines the Game collection.
 */
using Xunit;

[assembly: CollectionBehavior( DisableTestParallelization = true )]

[CollectionDefinition( "Game" )]
public class GameCollection
{
}
