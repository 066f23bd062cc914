using System.Collections.ObjectModel;
using System.Text;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Popups;

namespace PririTia;

[Route("/quickfunctions")]
public partial class QuickFunctions : ComponentBase
{
    private static string description = "Common functions that can modify the results before writing";

    public bool AeGq9b = true;
    private bool AeQ3bjX = true;
    private string Ae7jz9kB = null;
    private List<string> Ae5qXj1g = new List<string>();
    private string AeQx0gZ = null;
    private List<string> Ae6qg3gx = new List<string>();
    private List<string> AeqBXV = new List<string>();
    private List<string> AeqwJz = new List<string>();
    private List<string> AeJqB4j = new List<string>();
    private List<string> top = new List<string>();
    private List<string> Aewx2b = new List<string>();
    private string Ae9qg8kG = aeCore.AeStrings[0];
    private string Aeq9qw1j = aeCore.AeStrings[1292];
    private SortedDictionary<int, string> AeXk4w = new SortedDictionary<int, string>();
    private SortedDictionary<int, string> Ae4xG4w = new SortedDictionary<int, string>();
    private SortedDictionary<int, string> AeK9g2b = new SortedDictionary<int, string>();
    private string Aeb7j6b = description;
    public bool AeqxxB = false;
    public bool AeQZG2g = false;
    public bool AeQkYy = false;
    public bool AeqJz9j = false;
    public bool AeKKV = false;
    protected bool AeQBg = true;

    public ObservableCollection<string> Aejx8b { get; set; } = new ObservableCollection<string>();
    private ObservableCollection<string> PivotColumnList => Aejx8b;
    private ObservableCollection<string> Columns => Aejx8b;
    private string AeKx = null;
    public ObservableCollection<string> Ae8jQ0w { get; set; } = new ObservableCollection<string>();
    private ObservableCollection<string> PivotKeepColumnList => Ae8jQ0w;
    private ObservableCollection<string> ArgumentColumnNames => Ae8jQ0w;
    private string[] Aeqw = null;
    public ObservableCollection<string> Ae9x8b3v { get; set; } = new ObservableCollection<string>();
    private ObservableCollection<string> PivotValueColumnList => Ae9x8b3v;
    private ObservableCollection<string> ColumnNames => Ae9x8b3v;
    private string Ae9qzv = null;
    public ObservableCollection<string> Ae2qWk { get; set; } = new ObservableCollection<string>();
    private ObservableCollection<string> PivotAggregationList => Ae2qWk;
    private ObservableCollection<string> Selected3ColumnNamesS => Ae2qWk;
    protected string Ae5q6b = null;
    public ObservableCollection<string> AeB7b5j { get; set; } = new ObservableCollection<string>();
    private ObservableCollection<string> ArrangeColumnList => AeB7b5j;
    private ObservableCollection<string> RangeColumnNames => AeB7b5j;
    private string[] Ae9j7z3z = null;
    private string AegQk = aeCore.AeStrings[1321];

    public ObservableCollection<string> Ae3jB0w { get; set; } = new ObservableCollection<string>() { aeCore.AeStrings[1329], aeCore.AeStrings[1331], aeCore.AeStrings[529] };
    private ObservableCollection<string> ArrangeSortFirstList => Ae3jB0w;
    protected string Aevk = aeCore.AeStrings[1329];

    public ObservableCollection<string> AeQ4wz { get; set; } = new ObservableCollection<string>() { aeCore.AeStrings[312], aeCore.AeStrings[313] };
    private ObservableCollection<string> ArrangeSortSecondList => AeQ4wz;
    protected string Ae7q7x = aeCore.AeStrings[312];
    public ObservableCollection<string> Aej1y5z { get; set; } = new ObservableCollection<string>();
    private ObservableCollection<string> FilterColumnList => Aej1y5z;
    private ObservableCollection<string> Selected2ColumnNamesS => Aej1y5z;
    protected string Ae8vB = null;
    public ObservableCollection<string> AeKjv { get; set; } = new ObservableCollection<string>();
    private ObservableCollection<string> FilterRuleList => AeKjv;
    private ObservableCollection<string> JoinList => AeKjv;
    protected string[] Ae0qzY = null;
    public ObservableCollection<string> AeJxv { get; set; } = new ObservableCollection<string>();
    private ObservableCollection<string> FilterCriteriaList => AeJxv;
    protected string AeKq = null;
    protected string Ae9kzz = null;
    protected bool AeQ5k9b = true;
    private string AegG5j = aeCore.AeStrings[1344];
    protected bool Aeqgg = true;
    public ObservableCollection<string> Ae4vXx { get; set; } = new ObservableCollection<string>();
    private ObservableCollection<string> SortRuleList => Ae4vXx;
    protected string[] Aeq7kg = null;
    public ObservableCollection<string> AexBb { get; set; } = new ObservableCollection<string>();
    private ObservableCollection<string> SortColumnList => AexBb;
    protected string AeqZ1b = null;
    protected string AekkY = null;
    private string AeK6kW = "yyyy-MM-dd";
    private string AeKkG = aeCore.AeDocumentsFolder;
    private string Ae2vBk = null;
    public ObservableCollection<string> AeKBj { get; set; } = new ObservableCollection<string>() { aeCore.AeStrings[73], aeCore.AeStrings[326] };
    private ObservableCollection<string> FileTypeList => AeKBj;
    private string AeQky = aeCore.AeStrings[73];
    private string Ae8kz6j = null;

    [Inject]
    private NavigationManager nm { get; set; } = null;
    [Inject]
    private SfDialogService DialogService { get; set; } = null;
    [Inject]
    private aeDatabaseService DatabaseService { get; set; } = null;

    private string DateFormat { get => AevVZ; set => AevVZ = value; }
    public string AevVZ
    {
        get => AeK6kW;
        set
        {
            if (AeK6kW != value)
            {
                AeK6kW = value;
                OnPropertyChanged(nameof(AevVZ));
            }
        }
    }

    private string OutputFolder { get => Aevvq; set => Aevvq = value; }
    public string Aevvq
    {
        get => AeKkG;
        set
        {
            if (AeKkG != value)
            {
                AeKkG = value;
                OnPropertyChanged(nameof(Aevvq));
            }
        }
    }

    private string BaseFileName { get => Ae1bW5b; set => Ae1bW5b = value; }
    public string Ae1bW5b
    {
        get => Ae2vBk;
        set
        {
            if (Ae2vBk != value)
            {
                Ae2vBk = value?.Trim();
                OnPropertyChanged(nameof(Ae1bW5b));
            }
        }
    }

    private string FileType { get => Ae2q0wQ; set => Ae2q0wQ = value; }
    public string Ae2q0wQ
    {
        get => AeQky;
        set
        {
            if (AeQky != value)
            {
                AeQky = value;
                OnPropertyChanged(nameof(Ae2q0wQ));
            }
        }
    }

    private string TimestampFormat { get => Ae4k2gZ; set => Ae4k2gZ = value; }
    public string Ae4k2gZ
    {
        get => Ae8kz6j;
        set
        {
            if (Ae8kz6j != value)
            {
                Ae8kz6j = value;
                OnPropertyChanged(nameof(Ae4k2gZ));
            }
        }
    }

    private string ExampleFileName => Ae5kYQ;
    public string Ae5kYQ
    {
        get
        {
            string file = Path.GetFileNameWithoutExtension(Ae1bW5b);
            string extension = Path.GetExtension(Ae1bW5b);
            if (string.IsNullOrEmpty(extension))
                extension = Ae2q0wQ;
            if (string.IsNullOrEmpty(Ae4k2gZ))
                return file + extension;
            return file + DateTime.Now.ToString(Ae4k2gZ) + extension;
        }
    }

    private Task<List<string>> Get_Range_Columns() => Ae0jKZ();
    private async Task<List<string>> Ae0jKZ()
    {
        if (!aeCore.AirEnabled)
            await aeCore.AeSyncContext;
        var list = AeB7b5j.ToList();
        if (Ae5vbz != null)
        {
            var annotations = Ae5vbz.GetDataList();
            if (annotations == null)
                list = new List<string>();
            else list = annotations.ToList();
        }
        return list;
    }

    private Task<List<string>> Ae2qxy() => Ae9qZB();
    private Task<List<string>> Get_Join() => Ae9qZB();
    private async Task<List<string>> Ae9qZB()
    {
        if (!aeCore.AirEnabled)
            await aeCore.AeSyncContext;
        var list = AeKjv.ToList();
        if (Ae8xk3g != null)
        {
            var annotations = Ae8xk3g.GetDataList();
            if (annotations == null)
                list = new List<string>();
            else list = annotations.ToList();
        }
        return list;
    }

    private Task Ae1jb8v(bool isFirstOption, CancellationTokenSource cts) => Ae6vqx4x(isFirstOption, cts);
    private async Task Ae6vqx4x(bool isFirstOption, CancellationTokenSource cts)
    {
        if (cts.IsCancellationRequested)
            return;
        try
        {
            string val = aeCore.AeStrings[313];
            if (isFirstOption) val = aeCore.AeStrings[312];
            StringBuilder edited = new StringBuilder();
            if (AeQXv != null)
            {
                if (Ae4j1x5x)
                {
                    edited.Append(AeQXv);
                    edited.Append(aeCore.AeContinuation).Append(aeCore.AeStrings[135]);
                    edited.Append(aeCore.AeContinuation).Append(val);
                }
                else
                { 
                    string tmp = AeQXv;
                    if (tmp?.Contains(aeCore.AeStrings[427]) == true)
                        tmp = tmp.Substring(0, tmp.IndexOf(aeCore.AeStrings[427]));
                    edited.Append(tmp);
                    edited.Append(aeCore.AeContinuation).Append(aeCore.AeStrings[135]);
                    edited.Append(aeCore.AeContinuation).Append(val);
                    edited.Append(aeCore.AeContinuation).Append(aeCore.AeStrings[131]);
                    tmp = null;
                }

                if (!aeCore.AirEnabled)
                    await aeCore.AeSyncContext;
                await Ae3k3kk.AddItemsAsync(new string[] { edited.ToString() });

                var list = await Ae9qWW();
                if (list != null)
                {
                    Ae4vXx.Clear();
                    foreach (string anno in list)
                        Ae4vXx.Add(anno);
                }
            }

            await Aex8bZ();
            await AeJKX(cts);
            await AeqYBz.Engine.PrepareViewAsync(cts);
            val = null;
            edited = null;
        }
        catch (Exception exc)
        {
            if (AeY3vW != null)
                AeY3vW = "!Exception " + exc?.Message;
        }
    }

    private Task Ae3qg(CancellationTokenSource cts) => Ae5wG0t(cts);
    private async Task Ae5wG0t(CancellationTokenSource cts)
    {
        if (Aeqw == null)
            return;
        if (!aeCore.AirEnabled)
            await aeCore.AeSyncContext;
        var annos = Aeqw.ToList();
        await AeQY8x.RemoveItemAsync(annos);
        var list = await AeXQ();
        if (list != null)
        {
            Ae8jQ0w.Clear();
            foreach (string anno in list)
                Ae8jQ0w.Add(anno);
        }
        await Ae1x5qJ();
        await AeJKX(cts);
        await AeqYBz.Engine.PrepareViewAsync(cts);
    }

    private Task OnFilterByNameChanged(ChangeEventArgs args) => Ae7x1j0v(args);
    private async Task Ae7x1j0v(ChangeEventArgs args)
    {
        if (IsBusy == true || args == null) return;

        AeY3vW = description;
        IsBusy = true;
        await InvokeAsync(StateHasChanged);
        await Task.Delay(50);

        try
        {
            AeQ5k9b = (bool)args.Value;
            using (var awaiter = new OperationScope(AeqYBz.CancellationSource))
            {
                var list = new List<string>();
                string tmp = Ae2ww;
                if (AeQY3g)
                {
                    for (int i = 0; i < Ae4xG4w.Count; i++)
                    {
                        list.Add(Ae4xG4w[i]);
                        if (tmp == (aeCore.IndexToLetters(i) + " (" + Ae4xG4w[i] + ")"))
                            tmp = Ae4xG4w[i];
                    }
                }
                else
                {
                    for (int i = 0; i < Ae4xG4w.Count; i++)
                    {
                        list.Add(aeCore.IndexToLetters(i) + " (" + Ae4xG4w[i] + ")");
                        if (tmp == Ae4xG4w[i])
                            tmp = aeCore.IndexToLetters(i) + " (" + Ae4xG4w[i] + ")";
                    }
                }
                Aej1y5z.Clear();
                foreach (var item in list)
                    Aej1y5z.Add(item);
                Ae2ww = tmp;
                Ae2ww = tmp;
                list = null;
                tmp = null;
            }
        }
        catch (Exception exc)
        {
            if (AeY3vW != null)
                AeY3vW = "!Exception " + exc?.Message;
        }
        finally
        {
            if (!aeCore.AirEnabled)
                await aeCore.AeSyncContext;
            IsBusy = false;
            StateHasChanged();
        }
    }
}
