using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;

using System.Threading;


using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Popups;
using PririTia;

namespace PririTia.alleLix
{
    public partial class SearchAnalytics
    {

        #region .......................................................... QUERY INPUT ELEMENTS   ..........................................................
        string[] Aeqjjw = new string[] { aeCore.g[519], aeCore.g[274], aeCore.g[465], aeCore.g[494], aeCore.g[490], aeCore.g[466], aeCore.g[501] };
        string[] AeqbGW = new string[] { aeCore.g[560], aeCore.g[565], aeCore.g[566], aeCore.g[567] };

        public string AeY3vW { get; set; } = description;
        private bool AeQ3bjX = true; 
        private string Ae7jz9kB = null;
        private List<string> Ae5qXj1g = new List<string>();

        private static string description = "Get data for selected report";
        #region ...... Site and period (site dropdown, start/end date controls, group-by, periods list)
        private string AeGwJ { get; set; } =	null;
        private string Ae2qKy5j =	null;
        public ObservableCollection<string> AeWKv { get; set; } = new ObservableCollection<string>();
        private string AeXkY =	null;
        private string AewXy =	null;
        public ObservableCollection<string> AeXJ6y { get; set; } = new ObservableCollection<string>();
        private string Ae8wj =	null;
        private string Ae8k5gv =	null;
        public ObservableCollection<Item> Aej6w6v { get; set; } = new ObservableCollection<Item>(new List<Item>() { new Item(aeCore.g[1509], aeCore.g[1509]), new Item(aeCore.g[1514], aeCore.g[1641]), new Item(aeCore.g[1515], aeCore.g[1642]), new Item(aeCore.g[1516], aeCore.g[1643]), new Item(aeCore.g[1517], aeCore.g[1644]), new Item(aeCore.g[1512], aeCore.g[1645]), new Item(aeCore.g[1513], aeCore.g[1646]), new Item(aeCore.g[189], aeCore.g[189]), new Item(aeCore.g[537], aeCore.g[537]), new Item(aeCore.g[541], aeCore.g[541]), new Item(aeCore.g[1518], aeCore.g[544]), new Item(aeCore.g[1519], aeCore.g[1647]), new Item(aeCore.g[1520], aeCore.g[1648]), new Item(aeCore.g[1521], aeCore.g[1649]) });
        private string Aeb5z =	aeCore.g[1509];
        private bool AeKv7j =	false;
        private bool AeJb9z = false;
        private bool Aexz6y =	false;
        #endregion
        #region ...... Agregate data by (1st level, 2nd level...)
        private string AeV7bV =	aeCore.g[1454];
        public ObservableCollection<string> AeVXj { get; set; } = new ObservableCollection<string>(new List<string>() { aeCore.g[1650],aeCore.g[1522]});
        private string AeqYj =	aeCore.g[1650];
        public ObservableCollection<Item> Ae8w8qK { get; set; } = new ObservableCollection<Item>(new List<Item>() { new Item(aeCore.g[1523], aeCore.g[1651]), new Item(aeCore.g[1524], aeCore.g[1652]), new Item(aeCore.g[1525], aeCore.g[1653]) });
        private string AexzQ =	aeCore.g[1523];
        #endregion
        #region ...... Filter 1st layer query elements
        public ObservableCollection<Item> AeQQX { get; set; } = new ObservableCollection<Item>(new List<Item>() 
            { new Item(aeCore.g[274], aeCore.g[529]),   new Item(aeCore.g[519], aeCore.g[1654]),     new Item(aeCore.g[465], aeCore.g[537]), 
              new Item(aeCore.g[494], aeCore.g[547]),   new Item(aeCore.g[490], aeCore.g[549]),     new Item(aeCore.g[466], aeCore.g[550]), 
              new Item(aeCore.g[501], aeCore.g[544]) });
        public ObservableCollection<Item> AeqWj { get; set; } = new ObservableCollection<Item>(new List<Item>() 
            { new Item(aeCore.g[560], aeCore.g[583]),   new Item(aeCore.g[565], aeCore.g[584]), 
              new Item(aeCore.g[566], aeCore.g[585]),   new Item(aeCore.g[567], aeCore.g[586])});
        public ObservableCollection<Item> AejqB { get; set; } = new ObservableCollection<Item>();
        public ObservableCollection<Item> AeXjW { get; set; } = new ObservableCollection<Item>();
        private int AeK5xY { get; set; } = 0;
        #endregion
        #endregion

        #region .......................................................... RESPONSE SETTINGS      ..........................................................

        private string AeVqZ { get; } = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
        private bool Ae4xGY = false;
        private bool AeqgW = false;
        private bool AeQ6b8w = false;
        private bool Ae9q6zj = false; 
        private bool Ae3jJx = false;
        public ObservableCollection<string> AexqV { get; set; } = new ObservableCollection<string>(new List<string>() { aeCore.g[103], aeCore.g[104], aeCore.g[430], aeCore.g[431], aeCore.g[432], aeCore.g[434], aeCore.g[433], aeCore.g[435], aeCore.g[436], aeCore.g[437], aeCore.g[438] });
        private string AeY9w =	aeCore.g[435];
        private string AeBjX =	aeCore.g[100];
        private DateTime AeQYK =	DateTime.Today;
        #endregion
        
        #region .......................................................... RECEIVING RESULT SETTINGS ..........................................................

        public ObservableCollection<string> Ae1j6bG { get; set; } = new ObservableCollection<string>(new List<string>() { aeCore.g[1657], aeCore.g[1658], aeCore.g[1156], aeCore.g[105], aeCore.g[106], aeCore.g[107], aeCore.g[108], aeCore.g[109], aeCore.g[110], aeCore.g[111], aeCore.g[112], aeCore.g[113], aeCore.g[114] });
        private string AeV1v =	aeCore.g[107];
        private string Aejzq =	null;
        private string AeQJV =	aeCore.g[1474];
        public ObservableCollection<string> Ae8j5x9k { get; set; } = new ObservableCollection<string>(new List<string>() { aeCore.g[126], aeCore.g[127], aeCore.g[128] });
        private string Aek8z =	aeCore.g[126];
        private string Aey1yJ =	aeCore.g[118];
        private DateTime AeJJK =	DateTime.Today;
        #endregion
        
        #region .......................................................... RESULTS SCOPE SETTINGS             ............................................
        public ObservableCollection<string> AexbK { get; set; } = new ObservableCollection<string>(new List<string>() { aeCore.g[1657],aeCore.g[1658],aeCore.g[1156], aeCore.g[105], aeCore.g[106], aeCore.g[107], aeCore.g[108], aeCore.g[109], aeCore.g[110], aeCore.g[111], aeCore.g[112], aeCore.g[113], aeCore.g[114] });
        private string AeQ5zK =	aeCore.g[1657];
        private string AeJ8vy =	null;
        public string Ae1b1yX { get; set; } = aeCore.g[1523];
        private bool Ae8q6j0x =	false;
        private bool Aex7g =	false;
        private string AeJv3b = aeCore.g[274];
        private string Ae0xVz = aeCore.g[274];
        private DateTime AeJk =	DateTime.Today;
        private string AekV =	null;
        private DateTime Ae2b7j =	DateTime.Today;
        private string Aew3x =	null;
        #endregion
        
        #region ..........................................................   RESULTS FILTERING        ..........................................
        public ObservableCollection<string> AeV2yv { get; set; } = new ObservableCollection<string>(new List<string>() { AeQVBb, aeCore.g[1659], aeCore.g[1660], aeCore.g[1661], aeCore.g[1662], aeCore.g[1663], aeCore.g[1664] });
        private string Aevy = AeQVBb;
        private string Aexzk =	null;
        public ObservableCollection<string> AebXV { get; set; } = new ObservableCollection<string>(new List<string>() { AeQVBb, aeCore.g[1659], aeCore.g[1660], aeCore.g[1661], aeCore.g[1662], aeCore.g[1663], aeCore.g[1664] });
        private string Aew6z = AeQVBb;
        private string Aex4vj =	null;

        public ObservableCollection<Item> AeJq8z { get; set; } = new ObservableCollection<Item>();
        private static string AeQVBb = "no filter";
        private static string Ae0q2xJZ = "value:";
        private string Aejj =	null;
        private string Ae6j0j3v =	null;
        public ObservableCollection<string> Aek0b7x { get; set; } = new ObservableCollection<string>(new List<string>() { AeQVBb, Ae0q2xJZ, aeCore.g[505], aeCore.g[506], aeCore.g[507] });
        private string Ae3jx = AeQVBb;
        private string Aejjb =	null;


        public ObservableCollection<string> Aeb1xb { get; set; } = new ObservableCollection<string>(new List<string>() { Ae0q2xJZ, aeCore.g[472], aeCore.g[467], aeCore.g[468], aeCore.g[470], aeCore.g[469], aeCore.g[471] });
        private string Ae1wQ =	aeCore.g[472];
        private string Ae4xvX =	null;

        public ObservableCollection<Item> AeQXj { get; set; } = new ObservableCollection<Item>();
        private string AeG =	AeQVBb;
        private string AeQvQ =	null;
        #endregion
        #region .......................................................... RESULTS COMPARE SETTINGS             ............................................
        public string Aebzb { get; set; } = aeCore.g[1523];
        public string AeYB { get; set; } = null;
        public string Ae3yy { get; set; } = null;
        private bool AeqZx =	false;
        private bool AeJ8q =	false;

        public ObservableCollection<string> Ae0vZ6b { get; set; } = new ObservableCollection<string>(new List<string>() { AeQVBb, aeCore.g[1659], aeCore.g[1660], aeCore.g[1661], aeCore.g[1662], aeCore.g[1663], aeCore.g[1664] });
        private string Ae3kj = AeQVBb;
        private string Aej7vW =	null;
        public ObservableCollection<string> Ae4vyb { get; set; } = new ObservableCollection<string>(new List<string>() { AeQVBb, aeCore.g[1659], aeCore.g[1660], aeCore.g[1661], aeCore.g[1662], aeCore.g[1663], aeCore.g[1664] });
        private string AevW = AeQVBb;
        private string AeX0zv =	null;
        public ObservableCollection<Item> Ae6qWx { get; set; } = new ObservableCollection<Item>();
        private string AeqK =	null;
        private string Ae6jzj =	null;
        public ObservableCollection<string> Aek4z3g { get; set; } = new ObservableCollection<string>(new List<string>() { AeQVBb, Ae0q2xJZ, aeCore.g[505], aeCore.g[506], aeCore.g[507] });
        private string AeQ7v = AeQVBb;
        private string AeJ1z6x =	null;

        public ObservableCollection<string> Ae2v7yy { get; set; } = new ObservableCollection<string>(new List<string>() { Ae0q2xJZ, aeCore.g[472], aeCore.g[467], aeCore.g[468], aeCore.g[470], aeCore.g[469], aeCore.g[471] });
        private string Aev9g = aeCore.g[472];
        private string AeXZb =	null;
            
        public ObservableCollection<Item> Aeq2qb { get; set; } = new ObservableCollection<Item>();
        private string Ae2v = AeQVBb;
        private string Ae4q1jb =	null;
        public ObservableCollection<Item> AeQ8wB { get; set; } = new ObservableCollection<Item>();
        private string Ae8qY = null;

        public ObservableCollection<string> Ae4vXx { get; set; } = new ObservableCollection<string>();

        private string AeVbj = aeCore.g[1542];
        private string AeK6kW = "yyyy-MM-dd";
        private string Ae6b6jk = aeCore.g[270];
        private string Ae0jvG = "yyyy-MM-dd";
        private string Ae4k2vZ = aeCore.g[479];
        private string Aex6zJ = aeCore.g[274];
        private string AeK3gW = aeCore.g[1544];
        private string AexZ9x = aeCore.g[482];



        private bool Aejgw = false;

        [Inject]
        private NavigationManager nm { get; set; } = null;
        
        [Inject]
        private SfDialogService DialogService { get; set; } = null;

        private string AeJ = aeCore.g[1502];

        internal Dictionary<string, string> AeJbq = new Dictionary<string, string>();

        private string AeV3v3b = null;

        private bool AeXy = true;
        private string Ae7vX = null;
        private string Ae2x = aeCore.g[1288];
        private bool AexW = false;
        private SemaphoreSlim AeJzK = new SemaphoreSlim(0, 1);
        #endregion

        private async Task AeQZ8w(object tag)
        {
            if (IsBusy) return;
            AeY3vW = description;
            IsBusy = true;
            await InvokeAsync(() => StateHasChanged());
            await Task.Delay(50);
            if (aeCore.Ae4q3z0kZ == false)
            {
                await aeCore.AeQ8jz7v;
            };


            Exception ffb = null;

            try
            {
                try
                {
                    using (var AeQX = new AeQX2xW(AeqYBz.AeJzkX))
                    {
                        if (Ae3k3kk == null) return;
                        if ((string)tag == aeCore.g[1665])
                        {
                            await Ae3k3kk.AddItemsAsync(new string[] { aeCore.g[1666] + " " + Ae1jg });
                            var Aeq9 = await Ae9qWW(); if (Aeq9 != null) { Ae4vXx.Clear(); foreach (var r in Aeq9) Ae4vXx.Add(r); }
                        }
                        else if ((string)tag == aeCore.g[1667])
                        {
                            await Ae3k3kk.AddItemsAsync(new string[] { aeCore.g[1668] + " " + Ae1jg });

                            var Ae9y = await Ae9qWW(); if (Ae9y != null) { Ae4vXx.Clear(); foreach (var r in Ae9y) Ae4vXx.Add(r); }
                        }
                        else if ((string)tag == aeCore.g[1669])
                        {
                            if (AeQg8z == null) return;

                            var AeQY8x = AeQg8z.ToList();

                            await Ae3k3kk.RemoveItemAsync(AeQY8x);

                            var r9 = await Ae9qWW();

                            if (r9 != null) { Ae4vXx.Clear(); foreach (var r in r9) Ae4vXx.Add(r); }
                        }
                    }
                }
                catch (Exception ae9x)
                {
                    ffb = ae9x;
                    if (AeY3vW != null) AeY3vW = "!Exception " + ffb?.Message;
                }
            }
            finally
            {
                if (aeCore.Ae4q3z0kZ == false) await aeCore.AeQ8jz7v;
                IsBusy = false;
                StateHasChanged();
            }
        }

        private async Task<List<Item>> Ae3z7ja()
        {
            if (aeCore.Ae4q3z0kZ == false) await aeCore.AeQ8jz7v;

            var r1 = AejqB.ToList();
            if (Ae9qYQ != null) { var r = Ae9qYQ.GetDataList(); if (r == null) r1 = new List<Item>(); else r1 = r.ToList(); }
            return r1 ;
        }
    }
}
