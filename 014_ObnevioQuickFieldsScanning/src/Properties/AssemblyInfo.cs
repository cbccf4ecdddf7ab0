using System.Reflection;

[assembly: AssemblyTitle("Quick Fields Scanning")]
[assembly: AssemblyProduct("Quick Fields")]
[assembly: AssemblyCopyright("Copyright © Obnevio")]
[assembly: AssemblyVersion("11.0.0.0")]
[assembly: AssemblyFileVersion("11.0.0.0")]
[assembly: AssemblyInformationalVersion("11.0")]
