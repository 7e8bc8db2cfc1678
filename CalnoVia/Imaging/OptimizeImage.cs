/*
 * Shrinks an image file toward a target byte length and pixel box by resizing it and re-encoding
 * it as JPEG at falling quality, writing the result into OutputDirectory. When CacheDirectory is
 * set, the optimized image goes into the cache under a name derived from the input path, and later
 * calls reuse it if it is current and still meets the targets, then copy it to the output.
 * Optimize picks the cached or uncached path, ShouldOptimize decides whether any work is needed
 * and at what dimensions, and the private Optimize runs the encoding loop. Inputs that need no
 * change produce results with Modified false, and nothing is written for them.
 */
using System;
using System.IO;
using CalnoVia.Utility;
using System.Drawing;
using System.Drawing.Imaging;
using CalnoVia.Text;

namespace CalnoVia.Imaging
{
    public sealed class OptimizeImage
    {
        public OptimizeImage(string outputDirectory)
        {
            OutputDirectory = outputDirectory;

            // The defaults give 204,800 bytes, 2000 pixels wide and 20,000 pixels high, and only
            // JPEG input is reworked.
            TargetLength = 200 * 1024;
            TargetWidth = 2000;
            TargetHeight = TargetWidth * 10; // Aka never reduce the image based on height alone
            JpegOnly = true;
        }

        public string OutputDirectory { get; set; }

        public string? CacheDirectory { get; set; }

        public long TargetLength { get; set; }

        public int TargetWidth { get; set; }

        public int TargetHeight { get; set; }

        public bool JpegOnly { get; set; }

        public OptimizeResults Optimize(string inputFilePath, string outputFileName)
        {
            // Files already inside the cache directory take the uncached path, so a cache entry is
            // never cached again under a second name. The null-or-empty test must come first,
            // because FileIsInCache passes CacheDirectory to Path.Combine.
            if (string.IsNullOrEmpty(CacheDirectory) || FileIsInCache(inputFilePath))
            {
                return OptimizeWithoutCache(inputFilePath, outputFileName);
            }
            return OptimizeWithCache(inputFilePath, outputFileName);
        }

        /// <summary>
        /// True when the input lies in the cache directory, compared case-insensitively.
        /// </summary>
        private bool FileIsInCache(string inputFilePath)
        {
            return Path.Combine(CacheDirectory, Path.GetFileName(inputFilePath)).EqualsIgnoreCase(inputFilePath);
        }

        private OptimizeResults OptimizeWithCache(string inputFilePath, string outputFileName)
        {
            OptimizeResults results = ShouldOptimize(inputFilePath, null);
            if (!results.Modified)
            {
                // Input file doesn't need optimization: didn't change size/width/height/etc.  (Only remove the result from the cache.)
                RemoveCachedFile(inputFilePath);
                return results;
            }

            string cachedFilePath = GetCachePath(inputFilePath);

            bool useCache = File.Exists(cachedFilePath);
            if (useCache)
            {
                // The cache entry is kept only when CompareFileDates of the input and the cached
                // file returns zero or less. Otherwise the old copy is deleted and rebuilt below.
                useCache = FileUtility.CompareFileDates(inputFilePath, cachedFilePath) <= 0;
                if (!useCache)
                {
                    // Cached file was outdated.
                    RemoveCachedFile(inputFilePath);
                }
            }
            if (useCache)
            {
                // Cached file still exists and was not outdated.  Verify the cached file doesn't need re-optimization.
                results = ShouldOptimize(cachedFilePath, results);
                // The first results are passed as the target, so the cached file is judged against
                // the dimensions chosen for the input. If it passes, results now hold the cached
                // file's own length and size, and CopyFromCache reports those.
                if (results.Modified)
                {
                    RemoveCachedFile(inputFilePath);
                    useCache = false;
                }
            }

            if (!useCache)
            {
                // Optimize to cache directory
                log.Info("Optimizing image file '{0}' to cache", Path.GetFileName(cachedFilePath));
                results = Optimize(inputFilePath, cachedFilePath, results);
            }

            // Both the reuse branch and the rebuild branch end here, so on this path the output
            // file is always a copy of the cache entry.
            return CopyFromCache(cachedFilePath, outputFileName, results);
        }

        private OptimizeResults OptimizeWithoutCache(string inputFilePath, string outputFileName)
        {
            OptimizeResults results = ShouldOptimize(inputFilePath, null);
            if (!results.Modified)
            {
                // Input file doesn't need optimization: didn't change size/width/height/etc. Nothing
                // is removed: with a cache, the input is itself the cached file.
                return results;
            }

            string outputFilePath = Path.Combine(OutputDirectory, outputFileName);
            log.Info("Optimizing image file '{0}' to '{1}'", Path.GetFileName(inputFilePath), outputFileName); 
            return Optimize(inputFilePath, outputFilePath, results);
        }

        /// <summary>
        /// Reads the image's dimensions and file length and returns Modified true only when the
        /// type is allowed and the pixel size or byte length exceeds its target. The Width and
        /// Height returned are the dimensions to encode at.
        /// </summary>
        private OptimizeResults ShouldOptimize(string inputFilePath, OptimizeResults? target)
        {
            ImageMetadata imageInfo = new ImageMetadata(inputFilePath);

            if (imageInfo.Width <= 0)
            {
                // Failure to detect dimensions.  Don't attempt to modify.
                return new OptimizeResults(inputFilePath, false, 0, 0, 0, 0, false);
            }
            
            bool sizeOkay = imageInfo.Width <= TargetWidth && imageInfo.Height <= TargetHeight;
            // This runs only when a cached file is rechecked against a target. For example, with a
            // target of 2000x1500 and a cached file of 1999x1499, both sides differ, so the file
            // passes only if one side equals TargetWidth or TargetHeight. If just one side
            // differs, the first result stands.
            if (sizeOkay && target != null && imageInfo.Width != target.Width && imageInfo.Height != target.Height)
            {
                sizeOkay = (imageInfo.Width == TargetWidth) || (imageInfo.Height == TargetHeight);
            }
            
            FileInfo fileInfo = new FileInfo(inputFilePath);
            bool fileSizeOkay = fileInfo.Length <= TargetLength;

            bool fileTypeAllowed = (imageInfo.FileType == MetadataExtractor.Util.FileType.Jpeg) || !JpegOnly;
            // A disallowed type is left untouched even when it is oversized. With JpegOnly true,
            // for instance, a PNG is never converted.
            if (!fileTypeAllowed || (sizeOkay && fileSizeOkay))
            {
                return new OptimizeResults(inputFilePath, false, fileInfo.Length, 100, imageInfo.Width, imageInfo.Height, false);
            }

            ImageSize size;
            if (target == null)
            {
                size = new ImageSize(TargetWidth, TargetHeight);
                // ImageSize.Resize derives the encode dimensions from the target box and the
                // input's own width and height.
                size = size.Resize(imageInfo.Width, imageInfo.Height, true);
            }
            else
            {
                // A rebuilt cache entry reuses the dimensions already chosen for the input rather
                // than resizing from the cached file's size.
                size = new ImageSize(target.Width, target.Height);                
            }
            // ConvertedToJpeg can be true only when JpegOnly is false, because a non-JPEG would
            // otherwise have returned above.
            return new OptimizeResults(inputFilePath, true, fileInfo.Length, 100, size.Width, size.Height, imageInfo.FileType != MetadataExtractor.Util.FileType.Jpeg);
        }

        private void RemoveCachedFile(string inputFilePath)
        {
            // Without a cache there is nothing to delete. This check also keeps GetCachePath from
            // being reached with no cache directory set.
            if (string.IsNullOrEmpty(CacheDirectory))
            {
                return;
            }
            string cachedFilePath = GetCachePath(inputFilePath);
            if (File.Exists(cachedFilePath))
            {
                log.Info("Removing cached image file '{0}'", Path.GetFileName(cachedFilePath));
                File.Delete(cachedFilePath);
            }
        }

        /// <summary>
        /// The cache name is the input base name, a checksum of the input's full path and .jpg, so
        /// inputs from different folders or with different extensions have their own entries.
        /// </summary>
        private string GetCachePath(string inputFilePath)
        {
            if (CacheDirectory == null)
            {
                throw new InvalidOperationException("CacheDirectory not set; no cache path available.");
            }
            // ToString("x8") pads the CRC-32 to exactly eight lowercase hex digits, so
            // "photos/cat.png" becomes "cat-" plus eight hex digits plus ".jpg".
            var cachedFilePath = Path.GetFileNameWithoutExtension(inputFilePath) + "-" + Crc32.Compute(System.Text.Encoding.UTF8.GetBytes(Path.GetFullPath(inputFilePath))).ToString("x8");
            return Path.Combine(CacheDirectory, cachedFilePath + ".jpg");
        }

        private OptimizeResults CopyFromCache(string cachedFilePath, string outputFileName, OptimizeResults optimizeResults)
        {
            // Only the file-name part of outputFileName is kept, so any folder in it is dropped.
            // The copy overwrites an existing file in OutputDirectory.
            string name = Path.GetFileName(outputFileName);
            string outputFilePath = Path.Combine(OutputDirectory, name);
            log.Info("Copying cached file '{0}' to output folder as '{1}'", Path.GetFileName(cachedFilePath), name);
            File.Copy(cachedFilePath, outputFilePath, true);
            return new OptimizeResults(name, true, optimizeResults.Length, optimizeResults.Quality, optimizeResults.Width, optimizeResults.Height, optimizeResults.ConvertedToJpeg);
        }

        private OptimizeResults Optimize(string inputFilePath, string outputFilePath, OptimizeResults optimizeResults)
        {
            string name = Path.GetFileName(outputFilePath);
            // Quality drops by 5 before each save, so the attempts run 60, 55, … down to 0, at
            // most 13 saves. For example, if 60 gives 250 KB and 55 gives 190 KB, 55 is returned.
            int quality = 65;
            using (FileStream fileStream = new FileStream(inputFilePath, FileMode.Open, FileAccess.Read))
            {
                using (Image image = Image.FromStream(fileStream, useEmbeddedColorManagement: true))
                {
                    // This Bitmap constructor draws the source image scaled to the chosen width
                    // and height.
                    using (Bitmap resizedImage = new Bitmap(image, optimizeResults.Width, optimizeResults.Height))
                    {
                        // Under Mono, libgdiplus reports 0 dpi for a JPEG without a dpi density
                        // (its own JPEGs among them) and SetResolution(0) throws: keep the default.
                        if (image.HorizontalResolution > 0 && image.VerticalResolution > 0)
                            resizedImage.SetResolution(image.HorizontalResolution, image.VerticalResolution);

                        long length;
                        do
                        {
                            quality -= 5;
                            // Each attempt overwrites the same output path, so only the last
                            // encoding remains on disk.
                            resizedImage.SaveAsJpeg(outputFilePath, quality);

                            FileInfo fileInfo = new FileInfo(outputFilePath);
                            length = fileInfo.Length;
                        }
                        while (length > TargetLength && quality > 0);

                        // If even quality 0 exceeds TargetLength, the loop stops anyway and this
                        // last, still oversized file and its length are returned.
                        return new OptimizeResults(name, true, length, quality, optimizeResults.Width, optimizeResults.Height, optimizeResults.ConvertedToJpeg);
                    }
                }
            }
        }

        private static readonly ILogger log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod());
    }
}
