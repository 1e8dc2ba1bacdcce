/*
 * Exchanges key/value pairs with other instances through a GlobalCollection named "Analytic31".
 * Send tags each value with this instance's GUID after a NUL separator and writes it on a
 * background worker. Incoming changes are split on NUL, this instance's own echoes are dropped,
 * and the plain value is raised through Changed on the GUI thread. A manual-reset handle tracks a
 * pending write, so Dispose can wait for it. If construction throws, IsInit stays false and both
 * Send and Dispose do nothing.
 */
using System;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Globals.GlobalCollection;

namespace Welnovel.Analytic31.ViewModel.Globals
{
  public class GlobalCommunicationEventArgs
  {
    public GlobalCommunicationEventArgs(string key, string value)
    {
      Key = key;
      Value = value;
    }

    public GlobalCommunicationEventArgs(GlobalCollectionChangedEventArgs args)
    {
      Key = args.Index;
      Value = args.Value;
    }

    public string Key { get; private set; }

    /// <summary>
    /// Значение
    /// </summary>
    public string Value { get; private set; }
  }

  public class GlobalCommunication : IGlobalCommunication
  {
    private readonly GlobalCollection _globalCollection;
    /// <summary>
    /// Starts signaled, so Dispose does not wait when nothing has been sent.
    /// </summary>
    private System.Threading.EventWaitHandle _eventWait = new System.Threading.EventWaitHandle(true, System.Threading.EventResetMode.ManualReset);

    [System.ComponentModel.Localizable(false)]
    public GlobalCommunication()
    {
      try
      {
        Guid = System.Guid.NewGuid().ToString();

        _globalCollection = new GlobalCollection("Analytic31");
        _globalCollection.Changed += GlobalCollectionChanged;
        IsInit = true;
      }
      catch (Exception ex)
      {
        StaticLog.Log(ex, true);
      }
    }

    public event GlobalCommunicationEventHandler Changed;

    private void GlobalCollectionChanged(GlobalCollection sender, GlobalCollectionChangedEventArgs e)
    {
      var handler = Changed;
      if (handler != null)
      {
        string val = e.Value;
        // Empty values carry no sender tag, so key and value are forwarded straight from the
        // collection's event.
        if (string.IsNullOrEmpty(val))
        {
          GuiUtils.InvokeInGui(() =>
            handler(this, new GlobalCommunicationEventArgs(e)));
          return;
        }
        var list = val.Split('\0');

        // Example: Send("k","x") stores "x\0<own guid>", which splits into two parts; the second
        // equals Guid, so the echo is dropped. An untagged value splits into one part and is
        // passed on.
        if (list.Length > 1 && list[1] == Guid)
          return;

        GuiUtils.InvokeInGui(() =>
          handler(this, new GlobalCommunicationEventArgs(e.Index, list[0])));
      }
    }

    public bool IsInit { get; private set; }

    public string Guid { get; private set; }

    public void Dispose()
    {
      if (!IsInit) return;

      // Waits at most 22 seconds for a pending write; after a timeout, disposal goes on anyway.
      _eventWait.WaitOne(22*1000);
      _globalCollection.Changed -= GlobalCollectionChanged;
      _globalCollection.Dispose();
      IsInit = false;
    }

    public void Send(string key, string value)
    {
      if (!IsInit) return;

      // The handle is reset before the worker starts, so a Dispose right after Send waits for this
      // write.
      _eventWait.Reset();
      var bg = new System.ComponentModel.BackgroundWorker();
      bg.DoWork += (sender, args) =>
      {
        try
        {
          _globalCollection[key] = value + '\0' + Guid;
          _eventWait.Set();
        }
        catch (Exception)
        {
          _eventWait.Set();
        }
      };
      bg.RunWorkerCompleted += (sender, args) => bg.Dispose();
      bg.RunWorkerAsync();
    }
  }
}
