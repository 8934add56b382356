using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Media;

namespace DrataFen.Helpers
{
    /// <summary>
    /// Small helpers used across the program.
    /// </summary>
    public static class Helpers
    {
        /// <summary>
        /// Asks Windows' own connectivity probe. It runs on the UI thread, so it gives up after
        /// two seconds.
        /// </summary>
        public static bool CheckForInternetConnection()
        {
            try
            {
                var request = WebRequest.Create("http://www.msftconnecttest.com/connecttest.txt");
                request.Timeout = 2000;
                using (request.GetResponse())
                {
                    return true;
                }
            }
            catch (WebException)
            {
                return false;
            }
        }

        /// <summary>
        /// Creates the folder that holds the given file path.
        /// </summary>
        public static void CreateDirectoryFromDirectoryPath(string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
        }

        /// <summary>
        /// Every visual descendant of parent that is a T, depth first.
        /// </summary>
        public static IEnumerable<T> FindVisualChilds<T>(DependencyObject parent) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T found)
                {
                    yield return found;
                }
                foreach (var descendant in FindVisualChilds<T>(child))
                {
                    yield return descendant;
                }
            }
        }
    }
}
