/*
 * Lets the user replace an element's picture from the device gallery. Tapping a grid item records
 * it in SelectedItem and launches the system picker. OnActivityResult then sizes the chosen image
 * to the element, writes it as a PNG into the temp folder and points the element at that file. The
 * remaining helpers map a picked content or document URI to a file-system path by querying the
 * matching content provider.
 */
using System;
using System.Text;
using System.IO;
using Android.App;
using Android.App.Admin;
using Android.Content;
using Android.Content.PM;
using Android.Database;
using Android.Graphics;
using Android.OS;
using Android.Preferences;
using Android.Provider;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Android.Net;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Platform;
using Cirrious.CrossCore.Plugins;
using Cirrious.CrossCore.Droid;
using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.Binding;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Binders;
using Cirrious.MvvmCross.Binding.Droid;
using Cirrious.MvvmCross.Binding.Droid.Binders;
using Cirrious.MvvmCross.Binding.Droid.Views;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.MvvmCross.Droid;
using Cirrious.MvvmCross.Droid.Platform;
using Cirrious.MvvmCross.Droid.Views;
using Soltanix.Mobile.Core;
using Soltanix.Mobile.Core.ViewModels;
using Soltanix.Mobile.Core.ViewModels.Items;
using Soltanix.Mobile.Droid.Controls;
using Soltanix.Mobile.Droid.Utils;
using Soltanix.Mobile.Droid.Views;
using Uri = Android.Net.Uri;

namespace Soltanix.Mobile.Droid
{
    [Activity(Label = "soltanix", ScreenOrientation = ScreenOrientation.Portrait)]
    public class WizardImageChooserView : SoltanixBaseView<WizardImageChooserViewModel>
    {
        /// <summary>
        /// These request codes tell OnActivityResult which picker was launched; only the document
        /// picker's result needs a persistable permission.
        /// </summary>
        protected static int GALLERY_INTENT_CALLED = 1337;
        protected static int GALLERY_KITKAT_INTENT_CALLED = 69;

        /// <summary>
        /// Set by ChoosePicture and read when the picker returns; a null value makes the result be
        /// ignored.
        /// </summary>
        public CompositionElementViewModel SelectedItem { get; set; }

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();

            var galleryGrid = FindViewById<MvxGridView>(Resource.Id.GalleryListing);
            // Each grid tap goes to ChoosePicture with the tapped element.
            galleryGrid.ItemClick = new MvxCommand<CompositionElementViewModel>(ChoosePicture);
        }

        /// <summary>
        /// This handles both request codes. Results that are cancelled, empty, or arrive with no
        /// selected element change nothing.
        /// </summary>
        protected async override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (resultCode == Result.Ok && data != null && this.SelectedItem != null)
            {
                // Target size in pixels, for example MaxWidth 300 at Scale 1.5 rounds to 450.
                int widthInPixels = (int)Math.Round(this.SelectedItem.MaxWidth * this.SelectedItem.Scale);
                int heightInPixels = (int)Math.Round(this.SelectedItem.MaxHeight * this.SelectedItem.Scale);

                if (requestCode == GALLERY_KITKAT_INTENT_CALLED)
                {
                    Android.Net.Uri uri = data.Data;
                    // Only the read and write grants the picker returned are kept, so the app
                    // retains access to the URI beyond this result.
                    Android.Content.ActivityFlags takeFlags = data.Flags & (Android.Content.ActivityFlags.GrantReadUriPermission | Android.Content.ActivityFlags.GrantWriteUriPermission);
                    ContentResolver.TakePersistableUriPermission(uri, takeFlags);
                }

                if (requestCode == GALLERY_INTENT_CALLED || requestCode == GALLERY_KITKAT_INTENT_CALLED)
                {
                    // The decoded image is disposed when the block ends, after it has been written
                    // out.
                    using (var image = await ImageManipulation.CropToCenter(data.Data, widthInPixels, heightInPixels, ContentResolver))
                    {
                        // Scale is reset before the null check, so it becomes 1 even when no file
                        // is written.
                        this.SelectedItem.Scale = 1.0f;

                        if (image != null && image.ByteCount > 0)
                        {
                            string path = FileSystem.TempFolder(new ContextWrapper(ApplicationContext));
                            var imageFile = new Java.IO.File(path, FileSystem.RandomFileName("png"));

                            // A failed write is traced and leaves the slot unchanged.
                            try
                            {
                                using (FileStream outStream = new FileStream(imageFile.AbsolutePath,FileMode.Create))
                                {
                                    // Quality 100 is passed, though PNG compression is lossless
                                    // and ignores that value.
                                    image.Compress(Bitmap.CompressFormat.Png, 100, outStream);
                                }
                            }
                            catch (Exception ex)
                            {
                                Mvx.Resolve<IMvxTrace>().Trace(MvxTraceLevel.Error, "Wizard", "Swap Image - Exception: {0}", ex.ToString());
                                return;
                            }

                            // The element is repointed only after the PNG is fully written and its
                            // stream closed.
                            this.SelectedItem.ReplaceFromUrl(imageFile.AbsolutePath);
                        }
                    }
                }
            }

        }

        protected void ChoosePicture(CompositionElementViewModel item)
        {
            this.SelectedItem = item;

            // Before KitKat, a chooser over ActionGetContent is used. From KitKat on,
            // ActionOpenDocument restricted to openable items lets the result be granted a
            // persistable permission.
            if (Android.OS.Build.VERSION.SdkInt < BuildVersionCodes.Kitkat)
            {

                Intent intent = new Intent();
                intent.SetType("image/*");
                intent.SetAction(Intent.ActionGetContent);
                StartActivityForResult(Intent.CreateChooser(intent, "Select photo"), GALLERY_INTENT_CALLED);
            }
            else
            {
                Intent intent = new Intent(Intent.ActionOpenDocument);
                intent.AddCategory(Intent.CategoryOpenable);
                intent.SetType("image/*");
                StartActivityForResult(intent, GALLERY_KITKAT_INTENT_CALLED);
            }
        }


        /// <summary>
        /// Each check compares the URI's authority with the authority the Storage Access Framework
        /// uses for that kind of document.
        /// </summary>
        public static bool IsExternalStorageDocument(Android.Net.Uri uri)
        {
            return "com.android.externalstorage.documents".Equals(uri.Authority);
        }

        public static bool IsDownloadsDocument(Android.Net.Uri uri)
        {
            return "com.android.providers.downloads.documents".Equals(uri.Authority);
        }

        public static bool IsMediaDocument(Android.Net.Uri uri)
        {
            return "com.android.providers.media.documents".Equals(uri.Authority);
        }




        private String GetPathToImage(Uri uri)
        {
            // Pre-KitKat URIs are resolved by reading the MediaStore data column of the first row.
            // With no cursor, the URI's own path is returned.
            if (Android.OS.Build.VERSION.SdkInt < BuildVersionCodes.Kitkat)
            {
                string path = null;
                // The projection contains the columns we want to return in our query.
                string[] projection = new[] { MediaStore.Images.Media.InterfaceConsts.Data };
                using (ICursor cursor = ManagedQuery(uri, projection, null, null, null))
                {
                    if (cursor == null) return uri.Path;
                    int columnIndex = cursor.GetColumnIndexOrThrow(MediaStore.Images.Media.InterfaceConsts.Data);
                    cursor.MoveToFirst();
                    path = cursor.GetString(columnIndex);
                }
                return path;
            }

            if (IsExternalStorageDocument(uri))
            {
                string docId = Android.Provider.DocumentsContract.GetDocumentId(uri);
                // A document id such as primary:DCIM/a.jpg yields the external storage directory
                // followed by /DCIM/a.jpg, with the volume matched in any letter case. Any volume
                // other than primary yields an empty string.
                string[] split = docId.Split(':');
                string type = split[0];

                if ("primary".Equals(type.ToLower()))
                {
                    return Android.OS.Environment.ExternalStorageDirectory + "/" + split[1];
                }
                else
                {
                    return String.Empty;
                }
            }

            if (IsDownloadsDocument(uri))
            {
                // The downloads id is parsed as a number and appended to the public downloads URI;
                // a non-numeric id makes long.Parse throw.
                string id = DocumentsContract.GetDocumentId(uri);
                Android.Net.Uri contentUri = ContentUris.WithAppendedId(
                    Android.Net.Uri.Parse("content://downloads/public_downloads"), long.Parse(id));

                return (getDataColumn(this, contentUri, null, null));
            }

            if (IsMediaDocument(uri))
            {
                string docId = DocumentsContract.GetDocumentId(uri);
                // The part before the colon picks the image, video or audio collection, and the
                // part after it becomes the _id selection argument.
                string[] split = docId.Split(':');
                string type = split[0];

                Android.Net.Uri contentUri = null;
                if ("image".Equals(type))
                {
                    contentUri = MediaStore.Images.Media.ExternalContentUri;
                }
                else if ("video".Equals(type))
                {
                    contentUri = MediaStore.Video.Media.ExternalContentUri;
                }
                else if ("audio".Equals(type))
                {
                    contentUri = MediaStore.Audio.Media.ExternalContentUri;
                }

                string selection = "_id=?";
                string[] selectionArgs = new string[] { split[1] };

                return (getDataColumn(this, contentUri, selection, selectionArgs));
            }

            // URIs from any other provider give an empty string.
            return String.Empty;
        }

        /// <summary>
        /// Returns the _data value of the first matching row, or null when the query yields no
        /// cursor or no rows. The cursor is closed in every case.
        /// </summary>
        public string getDataColumn(Context context, Android.Net.Uri uri, string selection, string[] selectionArgs)
        {
            ICursor cursor = null;
            string column = "_data";
            string[] projection = new string[]
			{
				column
			};

            try
            {
                cursor = this.ContentResolver.Query(uri, projection, selection, selectionArgs, null);
                if (cursor != null && cursor.MoveToFirst())
                {
                    int index = cursor.GetColumnIndexOrThrow(column);
                    return cursor.GetString(index);
                }
            }
            finally
            {
                if (cursor != null)
                {
                    cursor.Close();
                }
            }

            return null;
        }
    }
}
