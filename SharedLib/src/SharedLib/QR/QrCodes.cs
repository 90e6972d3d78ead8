/*
 * Turns a string into the PNG bytes of a QR code with error correction level Q, drawn at 20 pixels
 * per module.
 */
using QRCoder;

namespace SharedLib.QR
{
  public class QRCodes
  {
    public byte[] GeneratePng(string data)
    {
      using var generator = new QRCodeGenerator();
      using var code = generator.CreateQrCode(data, QRCodeGenerator.ECCLevel.Q);
      using var renderer = new PngByteQRCode(code);
      return renderer.GetGraphic(20);
    }
  }
}
