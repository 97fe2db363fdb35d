/*
 * Lets XAML look up a translated string by key from one ResourceManager shared by all instances,
 * which Initialize must set before any non-null Text is resolved.
 */
using System;
using System.Resources;
using System.Windows.Markup;

namespace BriroFen.Common.Helpers
{
    [ContentProperty("Text")]
    public class TranslateExtension : MarkupExtension
    {
        private static ResourceManager resourceManager;

        public static void Initialize(ResourceManager resourceManager)
        {
            TranslateExtension.resourceManager = resourceManager;
        }

        public TranslateExtension(string text)
        {
            this.Text = text;
        }

        public string Text { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (this.Text == null)
            {
                return string.Empty;
            }

            // A key missing from the resources falls back to the key text itself; a null Text
            // gives an empty string.
            string result = resourceManager.GetString(Text);

            if (result == null)
            {
                result = Text;
            }

            return result;
        }
    }
}
