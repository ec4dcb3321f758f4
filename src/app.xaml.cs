/*
 * Runs at application start: it installs handlers for unhandled exceptions, copies the merged
 * resource dictionaries into Global.dictionaryList before any window exists, and then selects
 * Chinese or English through Global.
 */
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Threading;
using System.Collections.Generic;

namespace TalleLia
{
    public partial class App : Application
    {
        static Mutex mutex;
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // Text comes from the resource keys 麻烦 and 操作; FindResource throws if either key is
            // absent.
            MessageBox.Show(Application.Current.FindResource("麻烦").ToString(), Application.Current.FindResource("操作").ToString(), MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            MessageBox.Show(e.Exception.ToString(), "Exception", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            // Marking the exception handled keeps the application running after a UI-thread
            // exception.
            e.Handled = true;
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            //收集全部资源字典【窗口产生前运行】
            Global.dictionaryList = new List<ResourceDictionary>();
            // Takes a snapshot of the merged dictionaries as they are at startup, before the
            // language choice below uses them.
            foreach (ResourceDictionary dictionary in Application.Current.Resources.MergedDictionaries)
            {
                Global.dictionaryList.Add(dictionary);
            }

            if (Global.Is中文)
                Global.使用中文();
            else
                Global.使用英文();
        }
    }
}
