// Stand-in for Emgu.CV, written from the program's calls: the members that MainViewModel and ToBitmapSource
// use, each handing its work on to OpenCvSharp4. Images are 8-bit BGR.
using System;
using System.Drawing;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using Cv = OpenCvSharp;

namespace Emgu.CV.CvEnum
{
    public enum ImreadModes { Color = 1 }

    public enum DepthType { Cv8U = 0 }

    public enum ColorConversion { Bgr2Gray = 6 }

    public enum HoughType { Gradient = 3 }

    public enum Inter { Linear = 1 }
}

namespace Emgu.CV.Structure
{
    public struct Bgr
    {
        public Bgr(double blue, double green, double red)
        {
            Blue = blue;
            Green = green;
            Red = red;
        }

        public Bgr(Color color) : this(color.B, color.G, color.R)
        {
        }

        public double Blue { get; }
        public double Green { get; }
        public double Red { get; }

        internal Cv.Scalar Scalar => new Cv.Scalar(Blue, Green, Red);
    }

    public struct CircleF
    {
        public CircleF(PointF center, float radius)
        {
            Center = center;
            Radius = radius;
        }

        public PointF Center { get; }
        public float Radius { get; }
    }
}

namespace Emgu.CV
{
    public class Mat : IDisposable
    {
        public Mat(string fileName, ImreadModes loadType)
        {
            Inner = Cv.Cv2.ImRead(fileName, (Cv.ImreadModes)loadType);
            if (Inner.Empty())
            {
                throw new ArgumentException($"The image '{fileName}' could not be read.", nameof(fileName));
            }
        }

        public Mat(Size size, DepthType type, int channels)
        {
            Inner = new Cv.Mat(size.Height, size.Width, Cv.MatType.MakeType((int)type, channels));
        }

        internal Cv.Mat Inner { get; }

        public int Width => Inner.Cols;
        public int Height => Inner.Rows;
        public Size Size => new Size(Width, Height);

        public Image<TColor, TDepth> ToImage<TColor, TDepth>() where TColor : struct where TDepth : new()
        {
            // The data is only cloned, with no conversion to TColor or TDepth, whereas Emgu
            // converts the channels and depth to the requested type.
            return new Image<TColor, TDepth>(Inner.Clone());
        }

        public void Dispose() => Inner.Dispose();
    }

    /// <summary>A BGR image; as in Emgu, the region of interest (ROI) is what its operations read and write.</summary>
    public class Image<TColor, TDepth> : IDisposable where TColor : struct where TDepth : new()
    {
        private readonly Cv.Mat _mat;
        private Rectangle _roi;

        internal Image(Cv.Mat mat)
        {
            _mat = mat;
            _roi = new Rectangle(0, 0, mat.Cols, mat.Rows);
        }

        /// <summary>
        /// Always makes a black three-channel 8-bit image, whatever TColor and TDepth are, unlike
        /// Emgu, which sizes the data to the image type.
        /// </summary>
        public Image(int width, int height) : this(new Cv.Mat(height, width, Cv.MatType.CV_8UC3, Cv.Scalar.All(0)))
        {
        }

        public Rectangle ROI
        {
            get => _roi;
            set => _roi = value.IsEmpty
                ? new Rectangle(0, 0, _mat.Cols, _mat.Rows)
                : Rectangle.Intersect(value, new Rectangle(0, 0, _mat.Cols, _mat.Rows));
        }

        private Cv.Mat Region => new Cv.Mat(_mat, new Cv.Rect(_roi.X, _roi.Y, _roi.Width, _roi.Height));

        public void SetValue(TColor color) => Region.SetTo(ToScalar(color));

        public void CopyTo(Image<TColor, TDepth> destination) => Region.CopyTo(destination.Region);

        /// <summary>Turns the region clockwise by the angle in degrees; with crop the result keeps the region's size.</summary>
        public Image<TColor, TDepth> Rotate(double angle, TColor background, bool crop)
        {
            var source = Region;
            var center = new Cv.Point2f(source.Cols / 2f, source.Rows / 2f);
            var matrix = Cv.Cv2.GetRotationMatrix2D(center, -angle, 1);
            var size = source.Size();
            if (!crop)
            {
                double cos = Math.Abs(Math.Cos(angle * Math.PI / 180)), sin = Math.Abs(Math.Sin(angle * Math.PI / 180));
                size = new Cv.Size(source.Cols * cos + source.Rows * sin, source.Cols * sin + source.Rows * cos);
                matrix.Set(0, 2, matrix.At<double>(0, 2) + size.Width / 2.0 - center.X);
                matrix.Set(1, 2, matrix.At<double>(1, 2) + size.Height / 2.0 - center.Y);
            }

            var rotated = new Cv.Mat();
            Cv.Cv2.WarpAffine(source, rotated, matrix, size, Cv.InterpolationFlags.Linear, Cv.BorderTypes.Constant, ToScalar(background));
            return new Image<TColor, TDepth>(rotated);
        }

        public Image<TColor, TDepth> Resize(int width, int height, Inter interpolationType)
        {
            var resized = new Cv.Mat();
            Cv.Cv2.Resize(Region, resized, new Cv.Size(width, height), 0, 0, (Cv.InterpolationFlags)interpolationType);
            return new Image<TColor, TDepth>(resized);
        }

        public void Save(string fileName)
        {
            if (!Cv.Cv2.ImWrite(fileName, Region))
            {
                throw new ArgumentException($"The image could not be written to '{fileName}'.", nameof(fileName));
            }
        }

        public void Draw(CircleF circle, TColor color, int thickness)
        {
            Cv.Cv2.Circle(Region, (int)circle.Center.X, (int)circle.Center.Y, (int)circle.Radius, ToScalar(color), thickness);
        }

        public byte[] ToJpegData(int quality = 95)
        {
            Cv.Cv2.ImEncode(".jpg", Region, out var data, new Cv.ImageEncodingParam(Cv.ImwriteFlags.JpegQuality, quality));
            return data;
        }

        public void Dispose() => _mat.Dispose();

        /// <summary>
        /// Only Bgr colors convert; any other TColor throws InvalidCastException here, whereas Emgu
        /// accepts every color type it defines.
        /// </summary>
        private static Cv.Scalar ToScalar(TColor color) => ((Bgr)(object)color).Scalar;
    }

    public static class CvInvoke
    {
        public static void CvtColor(Mat src, Mat dst, ColorConversion code)
        {
            Cv.Cv2.CvtColor(src.Inner, dst.Inner, (Cv.ColorConversionCodes)code);
        }

        public static void GaussianBlur(Mat src, Mat dst, Size ksize, double sigmaX)
        {
            Cv.Cv2.GaussianBlur(src.Inner, dst.Inner, new Cv.Size(ksize.Width, ksize.Height), sigmaX);
        }

        public static void Canny(Mat image, Mat edges, double threshold1, double threshold2)
        {
            Cv.Cv2.Canny(image.Inner, edges.Inner, threshold1, threshold2);
        }

        public static CircleF[] HoughCircles(Mat image, HoughType method, double dp, double minDist,
            double param1, double param2, int minRadius, int maxRadius)
        {
            var circles = Cv.Cv2.HoughCircles(image.Inner, (Cv.HoughModes)method, dp, minDist, param1, param2, minRadius, maxRadius);
            return Array.ConvertAll(circles, c => new CircleF(new PointF(c.Center.X, c.Center.Y), c.Radius));
        }
    }
}
