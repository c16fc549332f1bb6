/*
 * Joins C and S into UTF-8 bytes; SetBytes reads them back as characters 0–23 and 24–47 and throws
 * on shorter text.
 */
using System.Text;

namespace garsaro.shared {
  public class ServiceBag {
    public string C = "";
    public string S = "";

    public byte[] GetBytes() {
      var str = C + S;
      return Encoding.UTF8.GetBytes(str);
    }

    public void SetBytes(byte[] buffer) {
      var str = Encoding.UTF8.GetString(buffer, 0, buffer.Length);
      C = str.Substring(0, 24);
      S = str.Substring(24, 24);
    }
  }
}
