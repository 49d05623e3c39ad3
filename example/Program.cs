internal static class Example
{
	private static int Main(string[] args) => 0;
}
