/*
 * Runs a batch export when the app is started with more than three command-line arguments, and
 * otherwise sends the user to the setup page or opens the query window. Export requests from
 * separate processes are serialized through a shared CSV queue file in the user folder, with one
 * line per request holding a timestamp, the quoted target file path and a timeout in minutes.
 * RunExportAsync appends its own line, polls until that line reaches the head, runs the matching
 * stored query, sets the exit status and removes its line. The static queue helpers retry
 * locked-file failures with a fixed delay.
 */
using System.Text;
using Microsoft.AspNetCore.Components;
using Microsoft.Maui.Controls;

namespace PririTia;

[Route("/")]
public class Index : ComponentBase
{
    /// <summary>
    /// Gets or sets the URI.
    /// </summary>
    private string? uri = null;

    /// <summary>
    /// Takes the Items list of the matching queued window in OnInitialized; otherwise it stays
    /// empty.
    /// </summary>
    private List<string> queryLines = [];

    /// <summary>
    /// Gets or sets the navigation manager.
    /// </summary>
    [Inject] private NavigationManager? nm { get; set; } = null;

    /// <summary>
    /// Set only when the current page path has an entry in AeHtmlWindowQueue.
    /// </summary>
    private AeHtmlWindow? htmlWindow;

    /// <summary>
    /// Gets or sets the status text shown on the page.
    /// </summary>
    public string StatusText { get; set; } = "initializing...";

    /// <summary>
    /// Initializes a new instance of the <see cref="Index"/> class.
    /// </summary>
    public Index()
    {
    }

    /// <inheritdoc/>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // Renders StatusText inside an italic element; the fixed sequence numbers 0 to 2 let the
        // renderer diff successive renders.
        __builder.OpenElement(0, "i");
        __builder.AddContent(1, StatusText);
        __builder.CloseElement();
    }

    /// <inheritdoc/>
    protected override void OnInitialized()
    {
        // Any exception here, including a null navigation manager, is swallowed, so the page still
        // renders with its default state.
        try
        {    
            //full URI
            uri = nm!.Uri.Replace(nm.BaseUri, "/"); 

            // Shares the injected navigation manager through a static reference for code outside
            // this component.
            aeCore.AeStaticRef.nm = nm;

            if (aeCore.AeHtmlWindowQueue.ContainsKey(uri))
            {
                htmlWindow = aeCore.AeHtmlWindowQueue[uri];
                queryLines = htmlWindow.Items;
            }
        }
        catch
        {

        }
    }

    /// <inheritdoc/>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Startup runs once; later renders, such as those from StateHasChanged during an export,
        // return here.
        if (!firstRender)
        {
            return;
        }

        try
        {
            if (aeCore.AeYQX == null)
            {
                aeCore.AeStaticRef.Initialize();
            }

            // Batch mode needs indexes 2 and 3 of the arguments, the target file path and the
            // timeout, so it requires a length above three.
            if (aeCore.AeQ6yB6x == null || aeCore.Ae7qxx7y == null)
            {
                await aeCore.Ae5q1bQ1g.Ae3vBG("/setup");
            }
            else if (aeCore.AeStaticRef.AeCommandLineArgs.Length > 3)
            {
                using (OperationScope scope = new(aeCore.AeExtensionCanceller))
                {
                    await RunExportAsync(scope.LinkedSource);
                }
                
                // When AirEnabled is false, the code awaits AeSyncContext before quitting the
                // application.
                if (!aeCore.AirEnabled)
                {
                    await aeCore.AeSyncContext;
                }
                Application.Current!.Quit();
            }
            else
            {
                await aeCore.AeStaticRef.AeOpenHtmlWindow("/query");
            }
        }
        catch
        {
            // Without batch arguments, a startup failure leaves the application running.
            if (aeCore.AeStaticRef.AeCommandLineArgs.Length > 3) //a failed batch export ends with status 1
            {
                aeCore.AeStaticRef.AeExtensionExitStatus = 1;
                Application.Current!.Quit();
            }
        }
    }

    /// <summary>
    /// A helper stops after its 21st try, since the counter is checked only after it has been
    /// incremented; at 4900 ms per failed try, ReadQueue can block for about 100 seconds.
    /// </summary>
    private static int MaxAttempts = 20; //max 'number' of attempts to write to file queue
    private static int RetryDelayMs = 4900; //delay (ms) between attempts

    internal async Task RunExportAsync(CancellationTokenSource cts)
    {
        
        string queueFile = Path.Combine(aeCore.AeUserFolder, aeCore.AeExtensionName + "Queue.csv");
        // The "s" format gives a sortable local timestamp as the first CSV field of the queue
        // line.
        string now = DateTime.Now.ToString("s");
        string filePath = aeCore.AeStaticRef.AeCommandLineArgs[2];
        string timeoutText = aeCore.AeStaticRef.AeCommandLineArgs[3]; //in minutes
        // This fallback only applies to the run timeout; the queue line keeps the raw text, and
        // the wait loop gives unparsable or zero values its own 3-minute default.
        if (!int.TryParse(timeoutText, out int timeoutMinutes)) { timeoutMinutes = 3; }//in minutes
        StatusText = aeCore.AeExtensionNameFriendly + " exporting to " + filePath;
        StateHasChanged();
        // The short delay gives the renderer a chance to show the new status before the queue work
        // starts.
        await Task.Delay(50);
        // For a path C:\out\a.csv with timeout "10", the entry is "C:\out\a.csv" in quotes
        // followed by ,10; matching uses Contains, so a restarted run with the same arguments
        // reuses its earlier line.
        string queueEntry = "\"" + filePath + "\"," + timeoutText;
        List<string>? queue = ReadQueue(queueFile);
        try
        {
            //add query data as CSV to the queue file...but only if it doesn't exist already
            bool found = false;
            foreach (string line in queue)
            {
                if(line.Contains(queueEntry))
                {
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                AppendToQueue(queueFile, now + "," + queueEntry);  
            }

            // The queue is read again so it includes the line just appended.
            queue = ReadQueue(queueFile);
            DateTime startTime = DateTime.Now;
            // startTime measures how long the current head has stayed at the front, as seen by
            // this process.
            string head = queue.Count > 0 ? queue[0] : null; //the entry startTime counts for
            int waitPosition = 0;//wait counter
            // The loop ends when this entry is at the head, the queue is empty, or cancellation
            // sets queue to null.
            while (queue != null && queue.Count > 0 && !queue[0].Contains(queueEntry))
            {   
                await Task.Delay(5133); //wait a bit first

                //check queue for timeout
                queue = ReadQueue(queueFile);
                string q0 = queue[0];
                if (q0 != head) { head = q0; startTime = DateTime.Now; } //a new head has its own timeout
                // The head's timeout is the text after its last comma; with ,10 the head is
                // removed once it has stayed first for more than 10 minutes.
                string headTimeoutText = q0.Substring(q0.LastIndexOf(',') + 1);
                bool headTimeoutParsed = int.TryParse(headTimeoutText, out int headTimeoutMinutes); //in minutes
                if (!headTimeoutParsed || headTimeoutMinutes == 0)
                {
                    headTimeoutMinutes = 3;//in minutes
                }

                //we timed out or received cancellation token...clear the queue
                if (cts.IsCancellationRequested)
                {
                    // On cancellation every waiting request is dropped, not just this one.
                    ClearQueue(queueFile);
                    queue = null;
                }
                else if (startTime.AddMinutes(headTimeoutMinutes) < DateTime.Now)
                {
                    // A head that outlived its timeout is treated as stalled and removed so the
                    // next entry can move up.
                    _ = RemoveFromQueue(queueFile, q0);
                    queue = ReadQueue(queueFile);
                }
                else
                {
                    // i is zero-based, so #2 means two entries are ahead; the status grows by a
                    // line only when the position changes.
                    for (int i = 0; i < queue.Count; i++)
                    {
                        if (queue[i].Contains(queueEntry))
                        {
                            if (waitPosition == i)
                            {
                                break;
                            }
                            waitPosition = i;
                            StatusText += Environment.NewLine + $"...waiting in the queue #{i}";
                            StateHasChanged();
                            await Task.Delay(50);
                            break;
                        }
                    }
                }
            }
        }
        catch
        {

        }

        //check for cancelation? Status: 0 => success; 1 => error message; 3 => canceled; 4 => not found
        if (cts.IsCancellationRequested)
        {
            aeCore.AeStaticRef.AeExtensionExitStatus = 3;
        }

        // When already cancelled, recordFound starts true, so no query runs and status 4 is not
        // applied.
        bool recordFound = cts.IsCancellationRequested; //a cancelled run runs nothing and keeps status 3
        List<aeQueryRecord> queries = await aeCore.AeStaticRef.DatabaseService.GetQueriesAsync();
        foreach (var record in queries)
        {
            // Only the first stored query whose FilePath equals the requested path is run.
            if (!recordFound && record.FilePath == filePath)
            {
                recordFound = true;
                //load and run the query
                if (timeoutMinutes < 3)
                {
                    timeoutMinutes = 3; //minutes
                }
                // The limit is at least 3 minutes; 10 minutes gives 600000 ms, after which the
                // token passed to the export is cancelled.
                cts.CancelAfter(timeoutMinutes * 60 * 1000); //max execution time
                string? err = null;
                // The export only runs when Ae0y4bg is null or empty; otherwise its text becomes
                // the error.
                if (string.IsNullOrEmpty(aeCore.Ae5q1bQ1g.Ae0y4bg)) //license check
                {
                    StatusText += Environment.NewLine + "...exporting data";
                    StateHasChanged();
                    await Task.Delay(50);
                    aeQueryRecord result = await aeCore.AeStaticRef.AeHelper.RunPivotAndWriteAsync(record, cts);
                    err = result.Status;
                    await aeCore.AeStaticRef.DatabaseService.UpdateQueryAsync(result);
                    StatusText += Environment.NewLine + err;
                }
                else //failed license check, exporting not possible...go to license page
                {
                    await aeCore.Ae5q1bQ1g.AeQX8jK.Ae4kV7v("/license", null, 700, 800, cts);
                    err = aeCore.Ae5q1bQ1g.Ae0y4bg; //nothing was exported
                }
                // A status other than empty or AeOk gives exit status 1.
                if (!string.IsNullOrEmpty(err) && err != aeCore.AeOk)
                {
                    aeCore.AeStaticRef.AeExtensionExitStatus = 1;
                    break;
                }
                aeCore.AeStaticRef.AeExtensionExitStatus = 0;
                break;
            }
        }
        if(!recordFound)
        {
            aeCore.AeStaticRef.AeExtensionExitStatus = 4;
        }

        queue = ReadQueue(queueFile);
        // This entry is removed only if it is still the head, so a queue cleared or reordered by
        // another process is left as it is.
        if (queue != null && queue.Count > 0 && queue[0].Contains(queueEntry))
        {
            _ = RemoveFromQueue(queueFile, queue[0]);
        }
    }

    /// <summary>
    /// Gets the queue file content.
    /// </summary>
    private static List<string> ReadQueue(string path)
    {
        List<string> lines = [];
        if (!File.Exists(path))
        {
            return lines;
        }

        // The counter bounds the retries; after the last failed try the method returns what it has
        // read.
        int counter = 0;
        bool success = false;
        while (!success)
        {
            try
            {
                using FileStream stream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read);
                using StreamReader reader = new(stream);
                {
                    string? line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        lines.Add(line);
                    }
                    success = true;
                }
            }
            catch
            {
                Thread.Sleep(RetryDelayMs);
            }
            counter++;
            if (counter > MaxAttempts)
            {
                success = true;
                break;
            }
        }
        return lines;
    }

    /// <summary>
    /// Adds a query line (file export) to the queue file.
    /// </summary>
    private static bool AppendToQueue(string path, string line)
    {
        // Returns whether the line was written; a caller can tell that every retry failed.
        bool written = false;
        int counter = 0;
        bool success = false;
        while (!success)
        {
            try
            {
                using FileStream stream = File.Open(path, FileMode.Append, FileAccess.Write, FileShare.None);
                using (StreamWriter sw = new(stream))
                {
                    sw.WriteLine(line);
                    success = true;
                    written = true;
                    sw.Close();
                    stream.Close();
                }
            }
            catch
            {
                Thread.Sleep(RetryDelayMs);
            }

            counter++;
            if (counter > MaxAttempts)
            {
                success = true;
                break;
            }
        }

        return written;
    }

    /// <summary>
    /// Removes a specific query line from the queue file.
    /// </summary>
    private static bool RemoveFromQueue(string path, string line)
    {
        bool written = false;
        int counter = 0;
        bool success = false;
        while (!success)
        {
            try
            {
                // Opening with OpenOrCreate first makes sure the file exists before the read
                // below.
                using (File.Open(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
                {
                }

                List<string> lines = [];
                string? current;
                using (FileStream stream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    using (StreamReader reader = new(stream))
                    {
                        while ((current = reader.ReadLine()) != null)
                        {
                            lines.Add(current);
                        }
                        reader.Close();
                    }
                }

                StringBuilder remaining = new();
                if (lines.Count > 0)
                {
                    foreach (string item in lines)
                    {
                        // Every line ending with the given text is dropped, along with all blank
                        // lines; other lines keep their order.
                        if (!string.IsNullOrEmpty(item) && !item.EndsWith(line))
                            remaining.AppendLine(item);
                    }
                }

                using (FileStream stream = File.Open(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None))
                {
                    using (StreamWriter sw = new(stream))
                    {
                        sw.Write(remaining.ToString());
                        // The file is truncated at the write position, so no tail of the longer
                        // old content is left after the shorter rewrite.
                        stream.SetLength(stream.Position);
                        success = true;
                        written = true;
                    }
                }
            }
            catch
            {
                // Removal retries after a fifth of the usual delay, 980 ms.
                Thread.Sleep(RetryDelayMs / 5);
            }

            counter++;
            if (counter > MaxAttempts)
            {
                success = true;
                break;
            }
        }
        return written;
    }
    
    /// <summary>
    /// Clears the queue file.
    /// </summary>
    private static void ClearQueue(string path)
    {
        try
        {
            using FileStream stream = File.Open(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
            // Setting the length to zero empties the file but keeps it; a failure to open it is
            // ignored.
            stream.SetLength(0);
        }
        catch
        {

        }
    }
}
