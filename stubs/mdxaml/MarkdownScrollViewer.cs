// Stand-in for MdXaml.MarkdownScrollViewer of the MdXaml package, which is not served. It shows the
// Markdown text as wrapped plain text, one paragraph per blank-line-separated block, inside a ScrollViewer.
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace MdXaml
{
    public class MarkdownScrollViewer : ScrollViewer
    {
        public static readonly DependencyProperty MarkdownProperty = DependencyProperty.Register(
            nameof(Markdown), typeof(string), typeof(MarkdownScrollViewer),
            new PropertyMetadata(null, (d, e) => ((MarkdownScrollViewer)d).Render((string)e.NewValue)));

        public MarkdownScrollViewer()
        {
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
        }

        public string Markdown
        {
            get => (string)GetValue(MarkdownProperty);
            set => SetValue(MarkdownProperty, value);
        }

        private void Render(string markdown)
        {
            var document = new FlowDocument();
            foreach (var block in Regex.Split(markdown ?? string.Empty, @"\r?\n\s*\r?\n"))
            {
                if (block.Trim().Length == 0) continue;
                // Heading marks and the characters *, _ and ` are removed, not rendered. MdXaml
                // itself formats headings, emphasis and code.
                var text = Regex.Replace(block.Trim(), @"^#+\s*|[*_`]", string.Empty, RegexOptions.Multiline);
                document.Blocks.Add(new Paragraph(new Run(text)));
            }
            Content = new FlowDocumentScrollViewer { Document = document, VerticalScrollBarVisibility = ScrollBarVisibility.Disabled };
        }
    }
}
