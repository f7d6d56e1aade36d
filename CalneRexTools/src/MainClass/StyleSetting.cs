/*
 * Builds in code a control style that swaps a background image on mouse-over.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace QuadaTra.MainClass
{
    public class StyleSetting
    {
        /// <summary>
        /// The template's root is a Border named Border, painted with the OriSource image resource.
        /// An IsMouseOver trigger targets that name and paints it with HoverSource instead. Both
        /// keys are looked up once here through FindResource, which throws if a key is missing.
        /// </summary>
        public Style DymanicImage(string OriSource, string HoverSource)
        {
            var s = new Style(typeof(Control));
            var setter = new Setter();
            s.Setters.Add(setter);
            setter.Property = Control.TemplateProperty;
            var t = new ControlTemplate();
            setter.Value = t;
            t.TargetType = typeof(Control);
            t.VisualTree = new FrameworkElementFactory(typeof(Border));
            t.VisualTree.Name = "Border";
            var bg_image = new ImageBrush();
            bg_image.ImageSource = (System.Windows.Media.ImageSource)Application.Current.FindResource(OriSource);
            t.VisualTree.SetValue(Border.BackgroundProperty, bg_image);

            var mouseOverTrigger = new Trigger();
            t.Triggers.Add(mouseOverTrigger);
            mouseOverTrigger.Property = UIElement.IsMouseOverProperty;
            mouseOverTrigger.Value = true;
            var backgroundOnMouseOver = new Setter();
            mouseOverTrigger.Setters.Add(backgroundOnMouseOver);
            backgroundOnMouseOver.Property = Control.BackgroundProperty;
            // Must match VisualTree.Name, otherwise the trigger cannot find its target.
            backgroundOnMouseOver.TargetName = "Border";
            var hover_image = new ImageBrush();
            hover_image.ImageSource = (System.Windows.Media.ImageSource)Application.Current.FindResource(HoverSource);
            backgroundOnMouseOver.Value = hover_image;
            return s;
        }
    }
}
