/*
 * Packs two 24-character strings, C then P, into one UTF-8 byte array and splits them back out.
 */
using System.Text;

namespace garsaro.shared {
  public class MobileBag {
    public byte[] GetBytes() {
      var str = GetPacked();
      return Encoding.UTF8.GetBytes(str);
    }

    public string GetPacked() {
      return C + P;
    }

    public void SetBytes(byte[] buffer) {
      var str = Encoding.UTF8.GetString(buffer, 0, buffer.Length);
      SetPacked(str);
    }

    public void SetPacked(string packed) {
      // Needs at least 48 characters or Substring throws; anything after 48 is ignored, and the
      // lengths count characters, not bytes.
      C = packed.Substring(0, 24);
      P = packed.Substring(24, 24);
    }

    public string C { get; set; } = "";
    public string P { get; set; } = "";
  }
}
