/*
 * Wraps a single untyped payload in the public field data.
 */
using System.Dynamic;

namespace garsaro.shared {
  public class ServerDataObject {
    public object data;
  }
}
