// Stand-in for Prism 5: the XAML namespace of the interactivity assembly (prism:InteractionRequestTrigger,
// prism:PopupWindowAction).
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://www.codeplex.com/prism", "Microsoft.Practices.Prism.Interactivity")]
[assembly: XmlnsDefinition("http://www.codeplex.com/prism", "Microsoft.Practices.Prism.Interactivity.InteractionRequest")]
