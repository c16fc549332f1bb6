/*
 * Turns a BoolGateAsync into a disposable lock for using blocks. AquireLock builds a GateLock,
 * awaits the gate's EnterAsync and returns it. Disposing it calls Leave, which hands the gate to
 * the next queued waiter or opens it.
 */
using System;
using System.Threading.Tasks;

namespace garsaro.shared {
  public class GateLock : IDisposable {
    private BoolGateAsync _gate;

    public GateLock(BoolGateAsync gate) {
      this._gate = gate;
    }

    public void Dispose() {
      if (_gate != null) {
        var gate = this._gate;
        // The field is cleared before Leave, so a second Dispose does nothing instead of releasing
        // the gate twice.
        this._gate = null;
        gate.Leave();
      }
    }

    public Task<bool> Enter() {
      return this._gate?.EnterAsync();
    }
  }

  public static class GateExtensions {

    /// <summary>
    /// Use like this:
    /// gate is a BoolGateAsync
    /// 
    /// using (await gate.AquireLock())
    /// {
    ///   DoSomething();  
    /// }
    /// </summary>
    public async static Task<IDisposable> AquireLock(this BoolGateAsync gate) {
      var retVal = new GateLock(gate);
      await retVal.Enter();
      return retVal;
    }
  }
}
