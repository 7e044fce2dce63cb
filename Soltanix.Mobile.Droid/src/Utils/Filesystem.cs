/*
 * Helpers for temporary image files: the path of a fixed folder inside the app's files directory,
 * GUID-based file names, and a routine that wipes and recreates a folder. Failures in that routine
 * are traced as errors rather than thrown.
 */
using System;
using System.IO;

using Android.App;
using Android.OS;
using Android.Content;
using Android.Media.Audiofx;
using Android.Graphics;
using Android.Graphics.Drawables;


using Cirrious.CrossCore;
using Cirrious.CrossCore.Platform;
using Chance.MvvmCross.Plugins.UserInteraction;

using Soltanix.Mobile.Core.Resources;

namespace Soltanix.Mobile.Droid.Utils
{
    public static class FileSystem
    {
        const string _tmpImageDir = "tmpImageDir";

        /// <summary>
        /// Only builds the path; the folder is not created here, and RecreateFolder can do that.
        /// </summary>
        public static string TempFolder(ContextWrapper contextWrapper)
        {
            // Temporary image directory inside the app's files directory
            string tempFolder = contextWrapper.FilesDir.AbsolutePath + "/" + _tmpImageDir;

            return tempFolder;
        }

        public static string RandomFileName(string fileType)
        {
            // fileType is appended after a dot, so "jpg" gives a name like <guid>.jpg; pass it
            // without a leading dot.
            return Guid.NewGuid().ToString() + "." + fileType;
        }

        public static void RecreateFolder(string folder)
        {
            // Empty current folder if already exist's
            if (Directory.Exists(folder))
            {
                try
                {
                    // Recursive delete, so files and subfolders go too; if it throws, the error is
                    // traced and creation is still tried.
                    Directory.Delete(folder, true);
                }
                catch (Exception ex)
                {
                    Mvx.Resolve<IMvxTrace>().Trace(MvxTraceLevel.Error, "RecreateFolder", String.Format("Delete - Folder Name: {0} - Exception: {1}", folder, ex.ToString()));
                }
            }

            // Recreate folder
            try
            {
                Directory.CreateDirectory(folder);
            }
            catch (Exception ex)
            {
                Mvx.Resolve<IMvxTrace>().Trace(MvxTraceLevel.Error, "RecreateFolder", String.Format("CreateDirectory  - Folder Name: {0} - Exception: {1}", folder, ex.ToString()));
            }
        }
    }
}
