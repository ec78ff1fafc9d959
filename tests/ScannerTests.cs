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
            Assert.IsType<Droid.Zebra.Zebra>(scanner);
            Assert.DoesNotContain(qualityControl.CurrentPage.ToolbarItems, item => item.Text == "Scan");

            harness.Person("SN-1002\n");
            Harness.Ui(() => scanner.Read());
            Harness.Until(() => harness.Top is FacProductPageModel product && product.FacProductName == "SN-1002");
            Assert.Equal("SN-1002", qualityControl.ItemBarcode);
        }

        [Fact]
        public void AnExifRotatedPhotoIsScaledAndTurnedUpright()
        {
            // 40 x 30 stored, left half red; EXIF orientation 6 (turn 90 degrees clockwise to show).
            var path = Path.Combine(Path.GetTempPath(), "belmeza-tests", Guid.NewGuid().ToString("N") + ".jpg");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var bitmap = new SKBitmap(40, 30))
            {
                using (var canvas = new SKCanvas(bitmap))
                {
                    canvas.Clear(SKColors.Blue);
                    canvas.DrawRect(0, 0, 20, 30, new SKPaint { Color = SKColors.Red });
                }
                var jpeg = bitmap.Encode(SKEncodedImageFormat.Jpeg, 95).ToArray();
                byte[] exif = { 0xFF, 0xE1, 0x00, 0x22, (byte)'E', (byte)'x', (byte)'i', (byte)'f', 0, 0,
                    (byte)'I', (byte)'I', 0x2A, 0x00, 0x08, 0x00, 0x00, 0x00, 0x01, 0x00,
                    0x12, 0x01, 0x03, 0x00, 0x01, 0x00, 0x00, 0x00, 0x06, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
                using var file = File.Create(path);
                file.Write(jpeg, 0, 2);
                file.Write(exif, 0, exif.Length);
                file.Write(jpeg, 2, jpeg.Length - 2);
            }

            new MediaService().ResizeImage(path, 6, 8);

            using var result = SKBitmap.Decode(path);
            Assert.Equal(SKEncodedImageFormat.Png, SKCodec.Create(path).EncodedFormat);
            Assert.Equal((6, 8), (result.Width, result.Height));
            // The stored left half is the upper half once turned clockwise.
            Assert.True(result.GetPixel(3, 1).Red > 200 && result.GetPixel(3, 1).Blue < 80);
            Assert.True(result.GetPixel(3, 6).Blue > 200 && result.GetPixel(3, 6).Red < 80);
        }
    }
}
