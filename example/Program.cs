// Plays the engine's part: a main-thread loop as the SynchronizationContext, LuaMgr started with a
// Lua file, and the loop run until no callback is queued and no work started under it is going.
// Usage: dotnet run --project example -- FILE.lua
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using XXEngine.Lua;

MainLoop loop = new MainLoop();
SynchronizationContext.SetSynchronizationContext(loop);
try
{
    LuaMgr.Start(File.ReadAllText(args[0]));
}
catch (Exception e)
{
    Console.Error.WriteLine(e.Message);
    return 1;
}
loop.Run();
LuaMgr.luaEnv.Dispose();
return 0;

/// <summary>
/// The engine's main thread: callbacks posted from any thread run on it one at a time.
/// </summary>
class MainLoop : SynchronizationContext
{
    readonly BlockingCollection<(SendOrPostCallback, object)> queue = new BlockingCollection<(SendOrPostCallback, object)>();
    int operations;

    public override void Post(SendOrPostCallback callback, object state)
    {
        queue.Add((callback, state));
    }

    public override void OperationStarted()
    {
        Interlocked.Increment(ref operations);
    }

    public override void OperationCompleted()
    {
        Interlocked.Decrement(ref operations);
    }

    public void Run()
    {
        while (operations > 0 || queue.Count > 0)
        {
            (SendOrPostCallback callback, object state) = queue.Take();
            callback(state);
        }
    }
}
