/*
 * Carries an error message, an error key that defaults to errors.generic, and an exception.
 */
using System;

namespace garsaro.shared {
  public class ErrorObject {
    public string Message;
    public String ErrorKey = "errors.generic";
    public Exception Exception;
  }
}
