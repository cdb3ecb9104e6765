using Xunit;

// The tests that run from the city share one start of the game (its systems and scene are static, as in Unity).
[CollectionDefinition("city")]
public class CityCollection : ICollectionFixture<BootedGame>
{
}
