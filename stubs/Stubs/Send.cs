// Compile placeholder (being written).
namespace Stubs { public static class Send { public static int Run(string[] args) { return 0; } } }
