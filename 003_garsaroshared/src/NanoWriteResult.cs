/*
 * Outcome of a write: a success flag, the affected document count and any exception. It starts as
 * failed with zero documents.
 */
using System;

namespace garsaro.shared {
  public class NanoWriteResult {
    public NanoWriteResult() {
      DocumentsAffected = 0;
      Ok = false;
    }

    public bool Ok { get; set; }
    public long DocumentsAffected { get; set; }
    public Exception Exception { get; set; }
  }
}
