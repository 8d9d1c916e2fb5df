using System.Reflection;

[assembly: AssemblyVersion("12.4.14760.0")]
