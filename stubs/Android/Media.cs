// Stand-in for Mono.Android's Android.Media.FaceDetector on this machine. No served package detects
// faces on both x64 and arm64, so this plain detector reads the pixels: the skin-coloured pixels
// make one face, boxed by their bounding box.
using Android.Graphics;

namespace Android.Media
{
    public class FaceDetector
    {
        public class Face
        {
            private readonly float midX, midY, eyesDistance, confidence;

            internal Face(float midX, float midY, float eyesDistance, float confidence)
            {
                this.midX = midX;
                this.midY = midY;
                this.eyesDistance = eyesDistance;
                this.confidence = confidence;
            }

            public void GetMidPoint(PointF point)
            {
                point.X = midX;
                point.Y = midY;
            }

            public float EyesDistance() => eyesDistance;

            public float Confidence() => confidence;
        }

        public FaceDetector(int width, int height, int maxFaces) { }

        /// <summary>
        /// Fewer skin pixels than 1% of the bitmap: no face. Else one face over the skin's bounding
        /// box (w by h, centre cx, cy): eyes w / 2 apart, midpoint (cx, cy - w / 6), so that the box
        /// drawn from them covers it, and confidence the share of skin in the box.
        /// </summary>
        public int FindFaces(Bitmap bitmap, Face[] faces)
        {
            var pixels = bitmap.Skia.Pixels;
            int width = bitmap.Width, skin = 0;
            int left = int.MaxValue, top = int.MaxValue, right = -1, bottom = -1;
            for (int i = 0; i < pixels.Length; i++)
            {
                int r = pixels[i].Red, g = pixels[i].Green, b = pixels[i].Blue;
                if (r > 95 && g > 40 && b > 20 && r > g && r > b && r - System.Math.Min(g, b) > 15 && r - g > 15)
                {
                    skin++;
                    int x = i % width, y = i / width;
                    left = System.Math.Min(left, x);
                    right = System.Math.Max(right, x);
                    top = System.Math.Min(top, y);
                    bottom = System.Math.Max(bottom, y);
                }
            }
            if (skin * 100 < pixels.Length)
                return 0;
            float w = right - left + 1, h = bottom - top + 1;
            float cx = left + w / 2, cy = top + h / 2;
            faces[0] = new Face(cx, cy - w / 6, w / 2, skin / (w * h));
            return 1;
        }
    }
}
