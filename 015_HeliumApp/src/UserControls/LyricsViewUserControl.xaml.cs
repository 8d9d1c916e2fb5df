/*
 * Shows HTML lyrics in a Telerik rich text box. SetData feeds HTML to the data provider, and
 * document setup, change handling and rebinding all go through HtmlDocumentHelper.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Helium.App.Helpers;
using Telerik.Windows.Controls;
using Telerik.Windows.Documents.FormatProviders;

namespace Helium.App.UserControls
{
    public partial class LyricsViewUserControl : UserControl
    {
        public LyricsViewUserControl()
        {
            InitializeComponent();
        }

        private void HtmlDataProvider_OnSetupDocument(object sender, SetupDocumentEventArgs e)
        {
            HtmlDocumentHelper.SetupDocument(e);
        }

        private void RadRichTextBox_OnDocumentChanged(object sender, EventArgs e)
        {
            // The cast uses "as", so a sender that is not a RadRichTextBox arrives as null. The
            // value 14d matches the one Rebind passes.
            HtmlDocumentHelper.OnDocumentChanged(sender as RadRichTextBox, 14d);
        }

        public void Rebind()
        {            
            HtmlDocumentHelper.RebindDocument(LyricsRadRichTextBox, 14d);
        }
        
        public void SetData(string data)
        {
            LyricsDataProvider.Html = data;
        }
    }
}
