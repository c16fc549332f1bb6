/*
 * Adapts an ICrossStream to System.IO.Stream by wrapping it in CrossStreamWrapper.
 */
using System.IO;

namespace Garsaro.Interfaces {
    public static class ICrossStreamExtension {
        public static Stream AsStream(this ICrossStream stream) {
            return new CrossStreamWrapper(stream);
        }
    }
}
