/*
 * Exception that carries an error key, which defaults to errors.generic, and is written to JSON
 * through NanoExceptionJsonConverter.
 */
using Newtonsoft.Json;
using garsaro.shared.Tools;
using System;

namespace garsaro.shared {
  [JsonConverter(typeof(NanoExceptionJsonConverter))]
  public class NanoException : Exception {
    private string _Message = "";

    public NanoException(string message, string errorKey = "errors.generic") : base(message) {
      ErrorKey = errorKey;
    }

    /// <summary>
    /// Returns the override text only when it is non-empty; otherwise returns the message given to
    /// the constructor.
    /// </summary>
    public override string Message {
      get {
        if (_Message != "") {
          return _Message;
        }
        return base.Message;
      }
    }

    public string ErrorKey { get; set; }
  }
}
