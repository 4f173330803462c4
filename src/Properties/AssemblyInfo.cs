using System.Reflection;

[assembly: AssemblyProduct( "FastSpawn" )]
[assembly: AssemblyVersion( "1.0.0.0" )]
