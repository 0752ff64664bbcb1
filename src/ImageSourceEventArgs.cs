/*
 * Carries a picked photo to the page in three forms: a Forms ImageSource, a file path and an
 * Android Bitmap. The constructor sets all three, and they cannot be changed afterwards.
 */
using System;
using Xamarin.Forms;
using Android.Graphics;

namespace CalraNex
{
    public class ImageSourceEventArgs : EventArgs
    {
        public ImageSourceEventArgs(ImageSource imageSource, string path, Bitmap bitmap)
        {
            this.ImageSource = imageSource;
            this.Path = path;
            this.Bitmap = bitmap;
        }

        public ImageSource ImageSource { get; private set; }
        public string Path { get; private set; }
        public Bitmap Bitmap { get; private set; }
    }
}
