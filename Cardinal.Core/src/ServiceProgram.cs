using System.Diagnostics;

namespace Cardinal.Core;

/// <summary>
/// The backend program: started and stopped from here, and asked single questions through its command line,
/// whose answer is whatever it writes to its output.
/// </summary>
public sealed class ServiceProgram(
    string path,
    IReadOnlyList<string>? arguments = null,
    IReadOnlyDictionary<string, string>? environment = null)
{
    private string programPath = path;

    private IReadOnlyList<string>? startArguments = arguments;

    private IReadOnlyDictionary<string, string>? startEnvironment = environment;

    private Process? running;

    public bool Exists => File.Exists(programPath);

    public bool Running => running is { HasExited: false };

    private ProcessStartInfo Info(IEnumerable<string> args)
    {
        // UseShellExecute must stay false: setting Environment or redirecting output requires it,
        // and otherwise Process.Start throws InvalidOperationException.
        ProcessStartInfo start = new(programPath) { CreateNoWindow = true, UseShellExecute = false };
        foreach (string argument in args)
        {
            // ArgumentList hands each argument over whole, so an option or path with spaces in it
            // is never split into several.
            start.ArgumentList.Add(argument);
        }

        foreach ((string key, string value) in startEnvironment ?? new Dictionary<string, string>())
        {
            // These entries replace variables of the same name inherited from this process; all
            // other variables are passed on unchanged.
            start.Environment[key] = value;
        }

        return start;
    }

    private async Task<byte[]?> SaysAsync(string option, CancellationToken ct = default)
    {
        ProcessStartInfo asking = Info([option]);
        asking.RedirectStandardOutput = true;
        try
        {
            using Process? asked = Process.Start(asking);
            // Process.Start can return null when no new process was started; that counts as not
            // being able to ask.
            if (asked is null)
                return null;
            using MemoryStream said = new();
            // Output is read to its end before waiting for exit: waiting first could hang once the
            // child fills the pipe and blocks on writing.
            await asked.StandardOutput.BaseStream.CopyToAsync(said, ct);
            await asked.WaitForExitAsync(ct);
            return said.ToArray();
        }
        catch (Exception exception) when (exception is System.ComponentModel.Win32Exception or IOException or InvalidOperationException)
        {
            // A program that cannot be started or read gives null, the same as no answer;
            // cancellation is not caught here and reaches the caller.
            return null;
        }
    }

    /// <summary>What the backend says of its store; an empty one when it could not be asked.</summary>
    public async Task<Store?> StoreAsync(CancellationToken ct = default)
    {
        byte[]? said = await SaysAsync("--store", ct);
        // When the backend could not be asked, callers still get a store, with false and zero
        // counts, rather than null.
        return said is null ? new Store("", "", "", false, 0, 0, 0) : Store.Said(said);
    }

    /// <summary>Asks the backend to remove all it holds; null once it has, otherwise what went wrong.</summary>
    public async Task<string?> ClearAsync(CancellationToken ct = default) => Cleared(await SaysAsync("--clear", ct));

    /// <summary>
    /// Reads what clearing says in its declared layout: null when the data was removed, the backend's own message when it
    /// reports an error, and a general message when the answer cannot be read at all.
    /// </summary>
    public static string? Cleared(byte[]? said)
    {
        try
        {
            // A missing answer is checked as an empty one rather than passed on as null.
            Typed.Wire.Said<Typed.Records.Program.Clear>(Typed.Descs.P_CLEAR, said ?? []);
            return null;
        }
        catch (Exception exception) when (exception is Malformed or Typed.NotAsDeclared)
        {
            return "Cardinal's data could not be removed.";
        }
        catch (ServiceError error)
        {
            // The backend's own wording reaches the user unchanged.
            return error.Message;
        }
    }

    /// <summary>Starts the backend; a no-op when it is already running or not there.</summary>
    public void Start()
    {
        // At most one backend is started from here; a second Start while it runs does nothing.
        if (Running || !Exists)
            return;
        try
        {
            running?.Dispose();
            running = Process.Start(Info(startArguments ?? []));
        }
        catch (System.ComponentModel.Win32Exception)
        {
            // A program that cannot be run leaves Running false rather than throwing.
            running = null;
        }
    }

    public void Stop()
    {
        if (running is { HasExited: false })
        {
            // Kill ends only this process, not any it has started; waiting afterwards means it is
            // gone once Stop returns.
            running.Kill();
            running.WaitForExit();
        }

        // Also cleared when the process had already exited by itself, so Running stays false and
        // Start can run it again.
        running?.Dispose();
        running = null;
    }
}
