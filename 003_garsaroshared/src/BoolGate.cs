using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Concurrent;

namespace garsaro.shared {
  /// <summary>
  /// A class that acts as boolean gate - only a single caller can get true.
  /// Goes to true when Enter() is called, otherwise false.
  /// Gates back to false when Leave() is called.
  /// implicit operator bool() returns true or false.
  /// </summary>
  public sealed class BoolGate {

    private long _gate;

    public BoolGate(bool initialValue = false) {
      _gate = initialValue ? 1 : 0; // Set initial state
    }

    public bool Enter() {
      return Interlocked.CompareExchange(ref _gate, 1, 0) == 0;
    }

    public bool Leave() {
      return Interlocked.CompareExchange(ref _gate, 0, 1) == 1;
    }

    public static implicit operator bool(BoolGate g) {
      return Interlocked.Read(ref g._gate) == 1;
    }
  }

  public class BoolGateAsync {
    private ConcurrentQueue<TaskCompletionSource<bool>> _waitQueue;
    private long _gate;

    public BoolGateAsync(bool initialValue = false) {
      _gate = initialValue ? 1 : 0; // Set initial state
      _waitQueue = new ConcurrentQueue<TaskCompletionSource<bool>>();
    }

    public bool Enter() {
      return Interlocked.CompareExchange(ref _gate, 1, 0) == 0;
    }

    public bool Leave() {
      lock (_waitQueue) {
        if (_waitQueue.TryDequeue(out var taskSource)) {
          taskSource.SetResult(true);
          return true;
        }

        return Interlocked.CompareExchange(ref _gate, 0, 1) == 1;
      }
    }

    public Task<bool> EnterAsync() {
      TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
      lock (_waitQueue) {
        if (Enter()) {
          // We already have the lock
          tcs.SetResult(true);
        } else {
          // We need to wait until Leave is called
          _waitQueue.Enqueue(tcs);
        }
      }

      return tcs.Task;
    }

    public static implicit operator bool(BoolGateAsync g) {
      return Interlocked.Read(ref g._gate) == 1;
    }
  }

  public class BoolGateObservable {
    private BoolGate _gate;
    private Action<bool> _gateChanged;
    private ConcurrentQueue<TaskCompletionSource<bool>> _waitQueue;

    /// <summary>
    /// Create a gate with an observable Func
    /// </summary>
    /// <param name="gateChanged">The action to be called when gate changes - true on Enter(), false on Leave()</param>
    public BoolGateObservable(Action<bool> gateChanged) {
      _gate = new BoolGate();
      _gateChanged = gateChanged;
      _waitQueue = new ConcurrentQueue<TaskCompletionSource<bool>>();
    }

    public BoolGateObservable(bool initialValue = false) {
      _gate = new BoolGate(initialValue);
      _waitQueue = new ConcurrentQueue<TaskCompletionSource<bool>>();
    }

    public bool Enter() {
      var res = _gate.Enter();
      if (res) {
        _gateChanged?.Invoke(true);
      }
      return res;
    }

    public Task<bool> EnterAsync(CancellationToken? cancel = null) {
      lock (_waitQueue) {
        if (_gate.Enter()) {
          _gateChanged?.Invoke(true);
          return Task.FromResult(true);
        } else {
          var tcs = new TaskCompletionSource<bool>();
          var registration = cancel?.Register(() => {
            tcs.TrySetResult(false);
          });
          tcs.Task.ContinueWith(t => registration?.Dispose());
          _waitQueue.Enqueue(tcs);
          return tcs.Task;
        }
      }
    }

    public bool Leave() {
      lock (_waitQueue) {
        while (_waitQueue.TryDequeue(out var taskSource)) {
          if (taskSource.TrySetResult(true))
            return true;
        }

        bool res;
        if (res = _gate.Leave()) {
          _gateChanged?.Invoke(false);
        }
        return res;
      }
    }

    public static implicit operator bool(BoolGateObservable g) {
      return g._gate;
    }
  }

}
