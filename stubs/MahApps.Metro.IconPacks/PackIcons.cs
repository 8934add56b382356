// Stand-in for MahApps.Metro.IconPacks: PackIconMaterial and PackIconFontAwesome draw each Kind the code names
// as a Unicode glyph, scaled to the icon's size and coloured by its Foreground.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/iconpacks", "MahApps.Metro.IconPacks")]

namespace MahApps.Metro.IconPacks
{
    public enum PackIconMaterialKind
    {
        Exclamation,
        ChevronDown,
        ChevronUp
    }

    public enum PackIconFontAwesomeKind
    {
        VolumeHighSolid,
        VolumeOffSolid,
        MicrophoneSolid,
        MicrophoneSlashSolid
    }

    public abstract class PackIconBase : Control
    {
        private static readonly DependencyProperty GlyphProperty = DependencyProperty.Register("Glyph", typeof(string), typeof(PackIconBase));

        private static readonly ControlTemplate GlyphTemplate = CreateTemplate();

        protected PackIconBase()
        {
            Template = GlyphTemplate;
        }

        protected void SetGlyph(string glyph) => SetValue(GlyphProperty, glyph);

        private static ControlTemplate CreateTemplate()
        {
            var box = new FrameworkElementFactory(typeof(Viewbox));
            var text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetValue(TextBlock.TextProperty, new TemplateBindingExtension(GlyphProperty));
            box.AppendChild(text);
            return new ControlTemplate(typeof(PackIconBase)) { VisualTree = box };
        }
    }

    public class PackIconMaterial : PackIconBase
    {
        public static readonly DependencyProperty KindProperty = DependencyProperty.Register(nameof(Kind), typeof(PackIconMaterialKind), typeof(PackIconMaterial),
            new PropertyMetadata(PackIconMaterialKind.Exclamation, (d, e) => ((PackIconMaterial)d).UpdateGlyph()));

        public PackIconMaterial()
        {
            UpdateGlyph();
        }

        public PackIconMaterialKind Kind
        {
            get => (PackIconMaterialKind)GetValue(KindProperty);
            set => SetValue(KindProperty, value);
        }

        private void UpdateGlyph() => SetGlyph(Kind switch
        {
            PackIconMaterialKind.ChevronDown => "\u25BC",
            PackIconMaterialKind.ChevronUp => "\u25B2",
            _ => "!"
        });
    }

    public class PackIconFontAwesome : PackIconBase
    {
        public static readonly DependencyProperty KindProperty = DependencyProperty.Register(nameof(Kind), typeof(PackIconFontAwesomeKind), typeof(PackIconFontAwesome),
            new PropertyMetadata(PackIconFontAwesomeKind.VolumeHighSolid, (d, e) => ((PackIconFontAwesome)d).UpdateGlyph()));

        public PackIconFontAwesome()
        {
            UpdateGlyph();
        }

        public PackIconFontAwesomeKind Kind
        {
            get => (PackIconFontAwesomeKind)GetValue(KindProperty);
            set => SetValue(KindProperty, value);
        }

        private void UpdateGlyph() => SetGlyph(Kind switch
        {
            PackIconFontAwesomeKind.VolumeOffSolid => "\U0001F507",
            PackIconFontAwesomeKind.MicrophoneSolid => "\U0001F3A4",
            PackIconFontAwesomeKind.MicrophoneSlashSolid => "\U0001F3A4\u20E0",
            _ => "\U0001F50A"
        });
    }
}
