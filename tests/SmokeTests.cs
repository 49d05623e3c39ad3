using Xunit;
public unsafe class SmokeTests
{
	[Fact]
	public void RunsIn32Bits() => Assert.Equal(4, sizeof(void*));
}
