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

    private List<string> queryLines = [];

    /// <summary>
    /// Gets or sets the navigation manager.
    /// </summary>
    [Inject] private NavigationManager? nm { get; set; } = null;

    private AeQ7kJz? queryRecord;

    /// <summary>
    /// Gets or sets the status text shown on the page.
    /// </summary>
    public string Ae0qzvx { get; set; } = "initializing...";

    /// <summary>
    /// Initializes a new instance of the <see cref="Index"/> class.
    /// </summary>
    public Index()
    {
    }

    /// <inheritdoc/>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "i");
        __builder.AddContent(1, Ae0qzvx);
        __builder.CloseElement();
    }

    /// <inheritdoc/>
    protected override void OnInitialized()
    {
        try
        {    
            //full URI
            uri = nm!.Uri.Replace(nm.BaseUri, "/"); 

            aeCore.Ae5q1bQ1g.nm = nm;

            if (aeCore.Aeq5xx6q.ContainsKey(uri))
            {
                queryRecord = aeCore.Aeq5xx6q[uri];
                queryLines = queryRecord.Ae5qXj1g;
            }
        }
        catch
        {

        }
    }

    /// <inheritdoc/>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (!firstRender)
        {
            return;
        }

        try
        {
            if (aeCore.AeYQX == null)
            {
                aeCore.Ae5q1bQ1g.Initialize();
            }

            if (aeCore.AeQ6yB6x == null || aeCore.Ae7qxx7y == null)
            {
                await aeCore.Ae5q1bQ1g.Ae3vBG("/setup");
            }
            else if (aeCore.Ae5q1bQ1g.Aeq1g9zY.Length > 3)
            {
                using (AeQX2xW cts = new(aeCore.Ae7q3bJQ))
                {
                    await RunExportAsync(cts.AeJzkX);
                }
                
                if (!aeCore.Ae4q3z0kZ)
                {
                    await aeCore.AeQ8jz7v;
                }
                Application.Current!.Quit();
            }
            else
            {
                await aeCore.Ae5q1bQ1g.Ae3vBG("/query");
            }
        }
        catch
        {
            if (aeCore.Ae5q1bQ1g.Aeq1g9zY.Length > 3) //a failed batch export ends with status 1
            {
                aeCore.Ae5q1bQ1g.Aeq9x0jW = 1;
                Application.Current!.Quit();
            }
        }
    }

    private static int MaxAttempts = 20; //max 'number' of attempts to write to file queue
    private static int RetryDelayMs = 4900; //delay (ms) between attempts

    internal async Task RunExportAsync(CancellationTokenSource cts)
    {
        
        string queueFile = Path.Combine(aeCore.AekGq, aeCore.Aeg2jk + "Queue.csv");
        string now = DateTime.Now.ToString("s");
        string filePath = aeCore.Ae5q1bQ1g.Aeq1g9zY[2];
        string timeoutText = aeCore.Ae5q1bQ1g.Aeq1g9zY[3]; //in minutes
        if (!int.TryParse(timeoutText, out int timeoutMinutes)) { timeoutMinutes = 3; }//in minutes
        Ae0qzvx = aeCore.AeWVK + " exporting to " + filePath;
        StateHasChanged();
        await Task.Delay(50);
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

            queue = ReadQueue(queueFile);
            DateTime startTime = DateTime.Now;
            string head = queue.Count > 0 ? queue[0] : null; //the entry startTime counts for
            int wf = 0;//wait counter
            while (queue != null && queue.Count > 0 && !queue[0].Contains(queueEntry))
            {   
                await Task.Delay(5133); //wait a bit first

                //check queue for timeout
                queue = ReadQueue(queueFile);
                string q0 = queue[0];
                if (q0 != head) { head = q0; startTime = DateTime.Now; } //a new head has its own timeout
                string t = q0.Substring(q0.LastIndexOf(',') + 1);
                bool okt = int.TryParse(t, out int to); //in minutes
                if (!okt || to == 0)
                {
                    to = 3;//in minutes
                }

                //we timed out or received cancellation token...clear the queue
                if (cts.IsCancellationRequested)
                {
                    ClearQueue(queueFile);
                    queue = null;
                }
                else if (startTime.AddMinutes(to) < DateTime.Now)
                {
                    _ = RemoveFromQueue(queueFile, q0);
                    queue = ReadQueue(queueFile);
                }
                else
                {
                    for (int i = 0; i < queue.Count; i++)
                    {
                        if (queue[i].Contains(queueEntry))
                        {
                            if (wf == i)
                            {
                                break;
                            }
                            wf = i;
                            Ae0qzvx += Environment.NewLine + $"...waiting in the queue #{i.ToString()}";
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
            aeCore.Ae5q1bQ1g.Aeq9x0jW = 3;
        }

        bool found4 = cts.IsCancellationRequested; //a cancelled run runs nothing and keeps status 3
        List<aeQueryRecord> qs = await aeCore.Ae5q1bQ1g.DatabaseService.AewZ2x();
        foreach (var iq in qs)
        {
            if (!found4 && iq.FilePath == filePath)
            {
                found4 = true;
                //load and run the query
                if (timeoutMinutes < 3)
                {
                    timeoutMinutes = 3; //minutes
                }
                cts.CancelAfter(timeoutMinutes * 60 * 1000); //max execution time
                string? err = null;
                if (string.IsNullOrEmpty(aeCore.Ae5q1bQ1g.Ae0y4bg)) //license check
                {
                    Ae0qzvx += Environment.NewLine + "...exporting data";
                    StateHasChanged();
                    await Task.Delay(50);
                    aeQueryRecord result = await aeCore.Ae5q1bQ1g.AeQX8jK.AevXY(iq, cts);
                    err = result.Status;
                    await aeCore.Ae5q1bQ1g.DatabaseService.Ae5ybz(result);
                    Ae0qzvx += Environment.NewLine + err;
                }
                else //failed license check, exporting not possible...go to license page
                {
                    await aeCore.Ae5q1bQ1g.AeQX8jK.Ae4kV7v("/license", null, 700, 800, cts);
                    err = aeCore.Ae5q1bQ1g.Ae0y4bg; //nothing was exported
                }
                if (!string.IsNullOrEmpty(err) && err != aeCore.AeOk)
                {
                    aeCore.Ae5q1bQ1g.Aeq9x0jW = 1;
                    break;
                }
                aeCore.Ae5q1bQ1g.Aeq9x0jW = 0;
                break;
            }
        }
        if(!found4)
        {
            aeCore.Ae5q1bQ1g.Aeq9x0jW = 4;
        }

        queue = ReadQueue(queueFile);
        if (queue != null && queue.Count > 0 && queue[0].Contains(queueEntry))
        {
            string q0 = queue[0];
            _ = RemoveFromQueue(queueFile, q0);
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
                        if (!string.IsNullOrEmpty(item) && !item.EndsWith(line))
                            remaining.AppendLine(item);
                    }
                }

                using (FileStream stream = File.Open(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None))
                {
                    using (StreamWriter sw = new(stream))
                    {
                        sw.Write(remaining.ToString());
                        stream.SetLength(stream.Position);
                        success = true;
                        written = true;
                    }
                }
            }
            catch
            {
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
            stream.SetLength(0);
        }
        catch
        {

        }
    }
}
