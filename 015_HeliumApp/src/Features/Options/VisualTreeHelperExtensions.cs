/*
 * Collects the visible text of a WPF element tree into one string, with one line per distinct
 * piece of text. ExtractTextFromVisualTree starts a recursive walk in ExtractText. That walk reads
 * text from known control kinds and skips blank strings and bare type names. It descends through
 * visual children, or through logical children when an element has none.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System;
using System.Text;
using System.Collections.Generic;
using Telerik.Windows.Controls;

namespace Helium.App.Features.Options
{
    public static class VisualTreeHelperExtensions
    {
        public static string ExtractTextFromVisualTree(DependencyObject root)
        {
            if (root == null)
                return string.Empty;

            // The HashSet drops repeated text, so a caption that appears on several controls is
            // listed once.
            var extractedTexts = new HashSet<string>();
            var sb = new StringBuilder();
            ExtractText(root, extractedTexts);

            // Join all extracted text with a new line.
            foreach (var text in extractedTexts)
            {
                sb.AppendLine(text);
            }


            return sb.ToString();
        }

        private static void ExtractText(DependencyObject root, HashSet<string> extractedTexts)
        {
            if (root == null)
                return;

            string? text = null;

            // C# takes the first matching case, so Label, CheckBox and RadioButton, which are also
            // ContentControls, are read by their own cases before the general ContentControl case.
            switch (root)
            {
                case TextBlock textBlock:
                    text = textBlock.Text;
                    break;
                case Label label:
                    text = label.Content?.ToString();
                    break;
                case TextBox textBox:
                    text = textBox.Text;
                    break;
                case CheckBox checkBox:
                    text = checkBox.Content?.ToString();
                    break;
                case RadioButton radioButton:
                    text = radioButton.Content?.ToString();
                    break;
                case ContentControl contentControl:
                    // ToString on content that is not text returns its type name. For example, a
                    // Grid as content gives System.Windows.Controls.Grid, which IsSystemTypeName
                    // then filters out.
                    text = contentControl.Content?.ToString();
                    break;
                case FrameworkElement element:
                    // Controls matched by type name are read through reflection from a ContentText
                    // property. A missing property or a value that is not a string leaves text
                    // null.
                    if (element.GetType().Name.Contains("NavLinkButtonUserControl"))
                    {
                        var contentProp = element.GetType().GetProperty("ContentText");
                        if (contentProp != null)
                        {
                            var value = contentProp.GetValue(element) as string;
                            if (value != null) text = value;
                        }
                    }
                    break;
            }


            if (!string.IsNullOrWhiteSpace(text) && !IsSystemTypeName(text))
            {
                extractedTexts.Add(text);
            }

            var count = VisualTreeHelper.GetChildrenCount(root);
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(root, i);
                ExtractText(child, extractedTexts);
            }


            // Fallback to LogicalTreeHelper if no children found via VisualTreeHelper
            if (count == 0)
            {
                // When an element has no visual children, its logical children are walked instead,
                // so content that is not in the visual tree is still reached.
                var children = LogicalTreeHelper.GetChildren(root);
                if (children != null)
                {
                    foreach (var child in children)
                    {
                        if (child is DependencyObject dependencyObject)
                        {
                            ExtractText(dependencyObject, extractedTexts);
                        }
                        else if (child != null && !string.IsNullOrWhiteSpace(child.ToString()) && !IsSystemTypeName(child.ToString()))
                        {
                            // Logical children that are not DependencyObjects, such as plain
                            // strings, are added by their ToString text.
                            extractedTexts.Add(child.ToString()!);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Matches exact full type names only; the set of five names is built again on each call.
        /// </summary>
        private static bool IsSystemTypeName(string text)
        {
            var typeNames = new HashSet<string>
              {
                  "System.Windows.Controls.TextBlock",
                  "System.Windows.Controls.Grid",
                  "System.Windows.Controls.StackPanel",
                  "System.Windows.Controls.DockPanel",
                  "System.Windows.Controls.ScrollViewer"
              };
            return typeNames.Contains(text);
        }
    }
}
