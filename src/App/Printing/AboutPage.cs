using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Threading;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;

namespace App.Printing
{
    public sealed class AboutPage : UserControl, IComponentConnector
    {
        public AboutPage()
        {
            InitializeComponent();
            ShowHtml(BuildImageHtml(MainWindow.DefaultLabel + StringResources.Get(-108815912)));
        }

        private void ShowHtml(string html)
        {
            webView.NavigateToString(html);
        }

        private string BuildImageHtml(string path)
        {
            string ext = path.Split('.').Last();
            return string.Concat(StringResources.Get(-108815987), path, StringResources.Get(-108816115), ext, StringResources.Get(-108816092));
        }

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (contentLoaded)
            {
                return;
            }
            contentLoaded = true;
            Uri resourceLocator = new Uri(StringResources.Get(-108815676), UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocator);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    webView = (WebView2)target;
                    return;
                case 2:
                    titleLabel = (Label)target;
                    return;
                default:
                    contentLoaded = true;
                    return;
            }
        }

        internal WebView2 webView;

        internal Label titleLabel;

        private bool contentLoaded;
    }
}
