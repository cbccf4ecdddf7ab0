// Stand-in for Prism 5: the XAML namespace of the composition assembly (prism:RegionManager.RegionName in XAML).
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://www.codeplex.com/prism", "Microsoft.Practices.Prism.Regions")]
[assembly: XmlnsPrefix("http://www.codeplex.com/prism", "prism")]
