/*
 * String extensions that strip accents, count a string's bytes under several Unicode encodings and
 * cut a date-time string down to its date or time part. Bitmap extensions save an image as a
 * quality-100 JPEG to a file or a stream, using the codec that GetEncoder finds.
 */
using System;
using System.Linq;
using System.Text;
using System.Globalization;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;

namespace TallaVel
{
    public static class Extensions
    {
        /// <summary>
        /// The string is decomposed to Unicode form D, which splits an accented letter into its
        /// base letter plus combining marks, and every non-spacing mark is then dropped; "Štúr"
        /// becomes "Stur". The result is not recomposed, and a letter with no decomposition, such
        /// as "ø", passes through unchanged.
        /// </summary>
        public static string RemoveDiacritics(this String s)
        {
            String normalizedString = s.Normalize(NormalizationForm.FormD);
            StringBuilder stringBuilder = new StringBuilder();

            for (int i = 0; i < normalizedString.Length; i++)
            {
                Char c = normalizedString[i];
                if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                    stringBuilder.Append(c);
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Returns "\r\n" regardless of the input.
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string CRLF(this String s)
        {
            return "\r\n";
        }

        /// <summary>
        /// Returns a byte count, not a character count: "á" gives 2 bytes here, 2 in the UTF-16
        /// variant and 4 in the UTF-32 variant.
        /// </summary>
        public static int LengthUTF8Oracle(this string s)
        {
            var bytes = Encoding.UTF8.GetBytes(s);
            return bytes.Count();
        }

        /// <summary>
        /// Encoding.Unicode is little-endian UTF-16, and GetBytes adds no byte-order mark, so "ab"
        /// counts as 4.
        /// </summary>
        public static int LengthUTF16Oracle(this string s)
        {
            var bytes = Encoding.Unicode.GetBytes(s);
            return bytes.Count();
        }
        public static int LengthUTF32Oracle(this string s)
        {
            var bytes = Encoding.UTF32.GetBytes(s);
            return bytes.Count();
        }
        public static int LengthUTF7Oracle(this string s)
        {
            var bytes = Encoding.UTF7.GetBytes(s);
            return bytes.Count();
        }
        /// <summary>
        /// Converts from Oracle's string 17.10.2018 0:00:00 to 17.10.2018
        /// </summary>
        /// <param name="s"></param>
        public static string ToOnlyDate(this String s)
        {
            // Null or empty input gives an empty string. Any other value is parsed by
            // Convert.ToDateTime under the current thread culture, so a string that culture cannot
            // read throws FormatException.
            if (string.IsNullOrEmpty(s))
                return string.Empty;
            else
                return Convert.ToDateTime(s).ToString("dd.MM.yyyy");
        }
        /// <summary>
        /// Converts from Oracle's string 17.10.2018 0:00:00 to 00:00:00
        /// </summary>
        /// <param name="s"></param>
        public static string ToOnlyTime(this String s)
        {
            // Parsing works as in ToOnlyDate; "HH" is the 24-hour clock, so 5 p.m. comes out as
            // "17:00:00".
            if (string.IsNullOrEmpty(s))
                return string.Empty;
            else
                return Convert.ToDateTime(s).ToString("HH:mm:ss");
        }


    }

    public static class BitmapExtensions
    {
        /// <summary>
        /// Save to jpg with quality 100.
        /// </summary>
        /// <param name="bmp"></param>
        public static void SaveJPG100(this Bitmap bmp, string filename)
        {
            // The single encoder parameter sets JPEG quality to 100, the top of the 0–100 scale;
            // the stream overload below builds the same parameter.
            EncoderParameters encoderParameters = new EncoderParameters(1);
            encoderParameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 100L);
            bmp.Save(filename, BitmapExtensions.GetEncoder(ImageFormat.Jpeg), encoderParameters);
            encoderParameters.Dispose();
        }
        public static void SaveJPG100(this Bitmap bmp, Stream stream)
        {
            EncoderParameters encoderParameters = new EncoderParameters(1);
            encoderParameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 100L);
            bmp.Save(stream, BitmapExtensions.GetEncoder(ImageFormat.Jpeg), encoderParameters);
            encoderParameters.Dispose();
        }

        /// <summary>
        /// Walks the installed codecs and returns the first one whose FormatID equals the format's
        /// Guid, or null when none matches.
        /// </summary>
        public static ImageCodecInfo GetEncoder(ImageFormat format)
        {
            ImageCodecInfo[] codecs = ImageCodecInfo.GetImageDecoders();
            foreach (ImageCodecInfo codec in codecs)
            {
                if (codec.FormatID == format.Guid)
                {
                    return codec;
                }
            }
            return null;
        }
    }
}
