/*
 * A task whose DoWork and RunWorkerCompleted match the BackgroundWorker event handler signatures,
 * plus an untyped progress form.
 */
namespace CalnoVia.Utility;

using System.ComponentModel;

public interface IFormProgressTask
{
    object? GetProgressForm { get; }

    void DoWork(object? sender, DoWorkEventArgs e);

    void RunWorkerCompleted(object? sender, RunWorkerCompletedEventArgs e);
}
