/*
 * Checks two device services: on a device whose manufacturer is a Zebra maker, the resolved
 * scanner is the Zebra implementation and a code it reads opens the matching product page. It also
 * checks that the photo resize service turns an EXIF-rotated photo upright, scales it and writes
 * PNG.
 */
using System;
using System.IO;
using BELMEZA.Scan.PageModels;
using FreshMvvm;
using SkiaSharp;
using Xunit;

namespace BELMEZA.Scan.Tests
{
    public class ScannerTests
    {
        [Fact]
        public void OnAZebraDeviceACodeTypedAtTheSoftTriggerReachesThePage()
        {
            using var server = Harness.StartServer();
            using var harness = new Harness(manufacturer: "Zebra Technologies").Start();
            Harness.PairPc(server);
            var qualityControl = harness.Open<QualityControlPageModel>("Quality control");
            var scanner = FreshIOC.Container.Resolve<IScanner>();
            // The manufacturer given to the harness decides which IScanner is registered.
            Assert.IsType<Droid.Zebra.Zebra>(scanner);
            // The camera scanner's "Scan" toolbar item, present by default, is not added when the
            // Zebra scanner is in use.
            Assert.DoesNotContain(qualityControl.CurrentPage.ToolbarItems, item => item.Text == "Scan");

            harness.Person("SN-1002\n");
            Harness.Ui(() => scanner.Read());
            // The read code both opens a product page named after it and is stored as the page's
            // ItemBarcode.
            Harness.Until(() => harness.Top is FacProductPageModel product && product.FacProductName == "SN-1002");
            Assert.Equal("SN-1002", qualityControl.ItemBarcode);
        }

        [Fact]
        public void AnExifRotatedPhotoIsScaledAndTurnedUpright()
        {
            // No size asked for: turned upright at its own size.
            var unscaled = Harness.ExifRotatedPhoto();
            new MediaService().ResizeImage(unscaled, 0, 0);
            using (var upright = SKBitmap.Decode(unscaled))
                Assert.Equal((30, 40), (upright.Width, upright.Height));

            var path = Harness.ExifRotatedPhoto();
            // A 6 by 8 target keeps the 3:4 ratio of the 30 by 40 upright photo, so nothing is
            // cropped or stretched.
            new MediaService().ResizeImage(path, 6, 8);

            using var result = SKBitmap.Decode(path);
            // The result is written back to the same path, and it is encoded as PNG.
            Assert.Equal(SKEncodedImageFormat.Png, SKCodec.Create(path).EncodedFormat);
            Assert.Equal((6, 8), (result.Width, result.Height));
            // The stored left half is the upper half once turned clockwise.
            Assert.True(result.GetPixel(3, 1).Red > 200 && result.GetPixel(3, 1).Blue < 80);
            Assert.True(result.GetPixel(3, 6).Blue > 200 && result.GetPixel(3, 6).Red < 80);
        }
    }
}
