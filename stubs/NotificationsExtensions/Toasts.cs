// Stand-in for NotificationsExtensions.Win10: the toast builders that Helpers/ToastHelper.cs uses.
// GetContent() writes the toast XML schema (toast, visual, binding ToastGeneric, text, image, audio, actions).
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using NotificationsExtensions.Toasts;

namespace NotificationsExtensions
{
    internal interface IElement
    {
        XElement ToXml();
    }

    /// <summary>
    /// Only Default and Stretch exist here. The library's AdaptiveImageAlign also has Left, Center
    /// and Right.
    /// </summary>
    public enum AdaptiveImageAlign
    {
        Default,
        Stretch
    }

    public sealed class AdaptiveText : IToastBindingGenericChild, IElement
    {
        public string Text { get; set; }

        XElement IElement.ToXml() => new XElement("text", Text);
    }

    public sealed class AdaptiveImage : IToastBindingGenericChild, IElement
    {
        public string Source { get; set; }
        public bool? HintRemoveMargin { get; set; }
        public AdaptiveImageAlign HintAlign { get; set; }

        XElement IElement.ToXml() => new XElement("image",
            new XAttribute("src", Source ?? ""),
            HintRemoveMargin == null ? null : new XAttribute("hint-removeMargin", HintRemoveMargin.Value ? "true" : "false"),
            HintAlign == AdaptiveImageAlign.Default ? null : new XAttribute("hint-align", HintAlign.ToString().ToLowerInvariant()));
    }
}

namespace NotificationsExtensions.Toasts
{
    public interface IToastBindingGenericChild { }

    public interface IToastActions { }

    public interface IToastButton { }

    public enum ToastDuration
    {
        Short,
        Long
    }

    public sealed class ToastAudio
    {
        public bool Silent { get; set; }
    }

    public sealed class ToastGenericAppLogo
    {
        public string Source { get; set; }
        public string AlternateText { get; set; }
    }

    public sealed class ToastBindingGeneric
    {
        public IList<IToastBindingGenericChild> Children { get; } = new List<IToastBindingGenericChild>();
        public ToastGenericAppLogo AppLogoOverride { get; set; }
    }

    public sealed class ToastVisual
    {
        public ToastBindingGeneric BindingGeneric { get; set; }
    }

    public sealed class ToastButton : IToastButton, IElement
    {
        private readonly string content;
        private readonly string arguments;

        public ToastButton(string content, string arguments)
        {
            this.content = content;
            this.arguments = arguments;
        }

        XElement IElement.ToXml() => new XElement("action", new XAttribute("content", content ?? ""), new XAttribute("arguments", arguments ?? ""));
    }

    public sealed class ToastActionsCustom : IToastActions, IElement
    {
        public IList<IToastButton> Buttons { get; } = new List<IToastButton>();

        XElement IElement.ToXml() => new XElement("actions", Buttons.Select(b => ((IElement)b).ToXml()));
    }

    public sealed class ToastContent
    {
        public ToastVisual Visual { get; set; }
        public IToastActions Actions { get; set; }
        public string Launch { get; set; }
        public ToastDuration Duration { get; set; }
        public ToastAudio Audio { get; set; }

        public string GetContent()
        {
            var binding = Visual?.BindingGeneric;
            var logo = binding?.AppLogoOverride;
            var toast = new XElement("toast",
                Launch == null ? null : new XAttribute("launch", Launch),
                new XAttribute("duration", Duration == ToastDuration.Long ? "long" : "short"),
                new XElement("visual",
                    new XElement("binding", new XAttribute("template", "ToastGeneric"),
                        binding?.Children.Select(c => ((IElement)c).ToXml()),
                        logo == null ? null : new XElement("image",
                            new XAttribute("placement", "appLogoOverride"),
                            new XAttribute("src", logo.Source ?? ""),
                            logo.AlternateText == null ? null : new XAttribute("alt", logo.AlternateText)))),
                Audio == null ? null : new XElement("audio", new XAttribute("silent", Audio.Silent ? "true" : "false")),
                (Actions as IElement)?.ToXml());
            return toast.ToString(SaveOptions.DisableFormatting);
        }
    }
}
