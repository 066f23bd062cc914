using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Calendars;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Inputs;
namespace PririTia.alleLix
{ 
    [Route("/webmastertools/searchanalytics")]
    public partial class SearchAnalytics
    {
        // Opens the address asked for in the browser.
        private Task Aev6by(string url, CancellationTokenSource cts)
        {
            if (!cts.IsCancellationRequested) aeCore.AeOpenBrowser(url);
            return Task.CompletedTask;
        }

        private async Task RunIt(string args)
        {
            try
            {
                try
                {
                    using OperationScope aeSQL = new OperationScope(AeqYBz.CancellationSource);

                    string request_url = args;

                    await Aev6by(request_url, aeSQL.LinkedSource);
                }
                catch (Exception ex)
                {
                    if (AeY3vW is not null)
                        AeY3vW = "!Exception " + ex?.Message;
                }
            }
            finally
            {
                while (!aeCore.AirEnabled)
                    await aeCore.AeSyncContext;


                IsBusy = false;
                StateHasChanged();
            }
        }

        private Task<bool> AeVYj() => BuildCommandArguments();
        private async Task<bool> BuildCommandArguments()
        {
            while (!aeCore.AirEnabled)
                await aeCore.AeSyncContext;


            Ae5qXj1g = new List<string>();

            if (!string.IsNullOrEmpty(AeGwJ))
            {
                Ae5qXj1g.Add(aeCore.AeStrings[1547] + AeGwJ);

                Ae5qXj1g.Add(aeCore.AeStrings[1548] + AeGwJ);
            }
            else
            {
                Ae5qXj1g.Add(aeCore.AeStrings[1549]);

            }

            if (!string.IsNullOrEmpty(AeG3qY))
            {
                Ae5qXj1g.Add(aeCore.AeStrings[1550]);

                Ae5qXj1g.Add(aeCore.AeStrings[1551] + AeG3qY);
            }
            else if (!string.IsNullOrEmpty(Ae2qKy5j))
            {
                Ae5qXj1g.Add(aeCore.AeStrings[1551] + Ae2qKy5j);
            }
            else
            {
                AeY3vW = aeCore.AeStrings[1497];

                return false;
            }

            if (!string.IsNullOrEmpty(Aev1b9b?.Trim()))
            {
                Ae5qXj1g.Add(aeCore.AeStrings[1552]);

                Ae5qXj1g.Add(aeCore.AeStrings[1553] + Aev1b9b?.Trim());
            }
            else if (Ae1qqG is not null)
            {
                Ae5qXj1g.Add(aeCore.AeStrings[1553] + Ae1qqG);
            }
            else
            {
                return false;
            }

            if (Ae6gb != aeCore.AeStrings[1509])
            {
                if (Ae6gb == aeCore.AeStrings[1512]) // day
                {
                    Ae5qXj1g.Add(aeCore.AeStrings[1554]);

                    if (AeJ6qy == aeCore.AeStrings[1522]) // totals_only
                        Ae5qXj1g.Add(aeCore.AeStrings[1555]);
                }
                else if (Ae6gb == aeCore.AeStrings[1513]) // week
                {
                    Ae5qXj1g.Add(aeCore.AeStrings[1556]);

                    if (AeJ6qy == aeCore.AeStrings[1522]) // totals_only
                        Ae5qXj1g.Add(aeCore.AeStrings[1555]);
                }
                else if (Ae6gb == aeCore.AeStrings[1514]) // month
                {
                    Ae5qXj1g.Add(aeCore.AeStrings[1557]);

                    if (AeJ6qy == aeCore.AeStrings[1522]) // totals_only
                        Ae5qXj1g.Add(aeCore.AeStrings[1555]);
                }
                else if (Ae6gb == aeCore.AeStrings[1515]) // quarter
                {
                    Ae5qXj1g.Add(aeCore.AeStrings[1558]);

                    if (AeJ6qy == aeCore.AeStrings[1522]) // totals_only
                        Ae5qXj1g.Add(aeCore.AeStrings[1555]);
                }
                else if (Ae6gb == aeCore.AeStrings[1516]) // year
                {
                    Ae5qXj1g.Add(aeCore.AeStrings[1559]);

                    if (AeJ6qy == aeCore.AeStrings[1522]) // totals_only
                        Ae5qXj1g.Add(aeCore.AeStrings[1555]);
                }
                else if (Ae6gb == aeCore.AeStrings[1517]) // multiple_days
                {
                    Ae5qXj1g.Add(aeCore.AeStrings[1560]);

                    if (AeJ6qy == aeCore.AeStrings[1522]) // totals_only
                        Ae5qXj1g.Add(aeCore.AeStrings[1555]);
                }
                else if (Ae6gb == aeCore.AeStrings[189]) // hour
                {
                    Ae5qXj1g.Add(aeCore.AeStrings[1561]);

                    if (AeJ6qy == aeCore.AeStrings[1522]) // totals_only
                        Ae5qXj1g.Add(aeCore.AeStrings[1555]);
                }
                else if (Ae6gb == aeCore.AeStrings[537]) // site
                    Ae5qXj1g.Add(aeCore.AeStrings[1562]);
                else if (Ae6gb == aeCore.AeStrings[541]) // url
                    Ae5qXj1g.Add(aeCore.AeStrings[1563]);
                else if (Ae6gb == aeCore.AeStrings[1518]) // dow
                    Ae5qXj1g.Add(aeCore.AeStrings[1564]);
                else if (Ae6gb == aeCore.AeStrings[1519]) // prev N days
                    Ae5qXj1g.Add(aeCore.AeStrings[1565] + Ae3bw6y);
                else if (Ae6gb == aeCore.AeStrings[1520]) // last N days
                    Ae5qXj1g.Add(aeCore.AeStrings[1566] + Ae3bw6y);
                else if (Ae6gb == aeCore.AeStrings[1521]) // next N days
                    Ae5qXj1g.Add(aeCore.AeStrings[1567] + Ae3bw6y);

                if (AexyW == aeCore.AeStrings[1523]) // all
                    Ae5qXj1g.Add(aeCore.AeStrings[1568]);
                else if (AexyW == aeCore.AeStrings[1524]) // asc
                    Ae5qXj1g.Add(aeCore.AeStrings[1569]);
                else if (AexyW == aeCore.AeStrings[1525]) // desc
                    Ae5qXj1g.Add(aeCore.AeStrings[1570]);


            }

            var output = await Ae1x0z();

            foreach (var node in output)
            {
                Ae5qXj1g.Add(aeCore.AeStrings[1571] + node.Key);

                if (node.Key == aeCore.AeStrings[519])
                    AekBq = true; // excludeTotal
            }

            var output2 = await Ae6gJ();

            foreach (var node in output2)
                Ae5qXj1g.Add(aeCore.AeStrings[1572] + node.Key);

            if (AeW2g != AeQVBb)
            {
                Ae5qXj1g.Add(aeCore.AeStrings[1573] + AeW2g);
                Ae5qXj1g.Add(aeCore.AeStrings[1574] + AexGZ);
            }

            if (AeQqK != AeQVBb && AeQqK != Ae0q2xJZ)
            {
                Ae5qXj1g.Add(aeCore.AeStrings[1575] + AeQqK);
                Ae5qXj1g.Add(aeCore.AeStrings[1576] + Ae9k1xG);
            }

            if (!string.IsNullOrEmpty(Aej7gv))
            {
                Ae5qXj1g.Add(aeCore.AeStrings[1577]);
                Ae5qXj1g.Add(aeCore.AeStrings[1578] + Aej7gv);
            }
            else if (AeKy != AeQVBb)
            {
                foreach (var key in Connector.CountryNames.Keys)
                {
                    if (key == AeKy)
                    {
                        Ae5qXj1g.Add(aeCore.AeStrings[1578] + key);

                        break;
                    }
                }
            }

            if (!string.IsNullOrEmpty(Aejgb))
            {
                Ae5qXj1g.Add(aeCore.AeStrings[1579]);
                Ae5qXj1g.Add(aeCore.AeStrings[1580] + Aejgb);
            }

            else if (Ae4kW != AeQVBb && Ae4kW != Ae0q2xJZ)
            {
                Ae5qXj1g.Add(aeCore.AeStrings[1580] + Ae4kW);
            }

            if (!string.IsNullOrEmpty(AeKKz))
            {
                Ae5qXj1g.Add(aeCore.AeStrings[1581]);
                Ae5qXj1g.Add(aeCore.AeStrings[1582] + AeKKz);
            }
            else if (AeQqv != AeQVBb && AeQqv != Ae0q2xJZ)
            {
                Ae5qXj1g.Add(aeCore.AeStrings[1582] + AeQqv);
            }

            if (!string.IsNullOrEmpty(AeQG9y))
            {
                Ae5qXj1g.Add(aeCore.AeStrings[1583]);
                Ae5qXj1g.Add(aeCore.AeStrings[1584] + AeQG9y);
            }
            else if (Ae8q9j != AeQVBb)
            {
                foreach (var key in Connector.SearchAppearanceNames.Keys)
                {
                    if (key == Ae8q9j)
                    {
                        Ae5qXj1g.Add(aeCore.AeStrings[1584] + key);

                        break;
                    }
                }
            }

            if (Aebzb == aeCore.AeStrings[1529]) // regex
            {
                if (Ae7qjg)
                    Ae5qXj1g.Add(aeCore.AeStrings[1585]); // nat filter

                if (Ae9kb)
                    Ae5qXj1g.Add(aeCore.AeStrings[1586]); // anon filter

                bool addTotal = false;

                Ae5qXj1g.Add(aeCore.AeStrings[1587] + AeYB); // dim filter
                Ae5qXj1g.Add(aeCore.AeStrings[1588] + Ae3yy); //val filter 

                if (Aeb5w != AeQVBb) // dom
                {
                    addTotal = true;

                    Ae5qXj1g.Add(aeCore.AeStrings[1589] + Aeb5w); //DIM
                    Ae5qXj1g.Add(aeCore.AeStrings[1590] + AeX2kJ); //LOGIC 
                }

                if (Aegz != AeQVBb && Aegz != Ae0q2xJZ) // ctry
                {
                    addTotal = true;

                    Ae5qXj1g.Add(aeCore.AeStrings[1591] + Aegz); //DIM
                    Ae5qXj1g.Add(aeCore.AeStrings[1592] + AexGQ); //LOGIC 
                }

                if (!string.IsNullOrEmpty(Ae7jvj))
                {
                    addTotal = true;

                    Ae5qXj1g.Add(aeCore.AeStrings[1593]);
                    Ae5qXj1g.Add(aeCore.AeStrings[1594] + Ae7jvj);
                }
                else if (AeJ1b != AeQVBb)
                {
                    foreach (var key in Connector.CountryNames.Keys)
                    {
                        if (key == AeJ1b)
                        {
                            addTotal = true;

                            Ae5qXj1g.Add(aeCore.AeStrings[1594] + key);

                            break;
                        }
                    }
                }

                if (!string.IsNullOrEmpty(AeJVX))
                {
                    addTotal = true;

                    Ae5qXj1g.Add(aeCore.AeStrings[1595]); //page filter
                    Ae5qXj1g.Add(aeCore.AeStrings[1596] + AeJVX); //operator
                }
                else if (Ae4jy != AeQVBb && Ae4jy != Ae0q2xJZ)
                {
                    addTotal = true;

                    Ae5qXj1g.Add(aeCore.AeStrings[1596] + Ae4jy); //operator
                }

                if (!string.IsNullOrEmpty(Ae7xGj))
                {
                    addTotal = true;

                    Ae5qXj1g.Add(aeCore.AeStrings[1597]); //q filter
                    Ae5qXj1g.Add(aeCore.AeStrings[1598] + Ae7xGj); //operator
                }
                else if (Ae9gQ != AeQVBb && Ae9gQ != Ae0q2xJZ)
                {
                    addTotal = true;

                    Ae5qXj1g.Add(aeCore.AeStrings[1598] + Ae9gQ); //operator
                }

                if (!string.IsNullOrEmpty(Ae3q2bQ))
                {
                    addTotal = true;

                    Ae5qXj1g.Add(aeCore.AeStrings[1599]); //searchAppearance filter
                    Ae5qXj1g.Add(aeCore.AeStrings[1600] + Ae3q2bQ); //operator
                }
                else if (AeQZ != AeQVBb)
                {
                    foreach (var key in Connector.SearchAppearanceNames.Keys)
                    {
                        if (key == AeQZ)
                        {
                            addTotal = true;

                            Ae5qXj1g.Add(aeCore.AeStrings[1600] + key);

                            break;
                        }
                    }
                }

                if (addTotal)
                {
                    Ae5qXj1g.Add(aeCore.AeStrings[1601]); //TOTAL
                }
            }

            if (AekBq)
                Ae5qXj1g.Add(aeCore.AeStrings[1602]);

            if (AeJ6xq)
                Ae5qXj1g.Add(aeCore.AeStrings[1603]); //aggregationType

            if (AeK5xY == 0)
            {
                Ae5qXj1g.Add(aeCore.AeStrings[1604] + Ae0qQJ); // min imp 
            }
            else
            {
                if (Aejz4b) // custom time span
                {
                    if (AeyKk == aeCore.AeStrings[99]) // day 
                        Ae5qXj1g.Add(aeCore.AeStrings[1605] + Aej6jz.ToString("yyyy-MM-dd"));
                    else if (AeyKk == aeCore.AeStrings[100]) // time 
                        Ae5qXj1g.Add(aeCore.AeStrings[1606] + Ae1w7b.Replace(aeCore.AeStrings[1533], aeCore.AeStrings[116]));
                    else if (AeyKk == aeCore.AeStrings[101]) // name 
                        Ae5qXj1g.Add(aeCore.AeStrings[1607] + AejV2q);
                }

                if (Ae1qj2w) // CompareWithPreviousTimePeriod
                {
                    Ae5qXj1g.Add(aeCore.AeStrings[1608] + AeQ3b2z);
                    Ae5qXj1g.Add(aeCore.AeStrings[1609] + AeBb);
                }

                if (Ae1j3bb) // SetResultCustomTimeSpan
                {
                    if (Ae1wg9x == aeCore.AeStrings[117]) // day 
                        Ae5qXj1g.Add(aeCore.AeStrings[1610] + Ae4jWG.ToString("yyyy-MM-dd"));
                    else if (Ae1wg9x == aeCore.AeStrings[118]) // time 
                        Ae5qXj1g.Add(aeCore.AeStrings[1611] + Aeq5xq.Replace(aeCore.AeStrings[1533], aeCore.AeStrings[116]));
                    else if (Ae1wg9x == aeCore.AeStrings[119]) // name 
                        Ae5qXj1g.Add(aeCore.AeStrings[1612] + Ae8xK0q);
                }
            }

            if (Ae6gb == aeCore.AeStrings[1509]) //if not multiplescenariosprev
            {
                if (Ae1b1yX != aeCore.AeStrings[1523]) //major and minor
                {
                    if (Ae1b1yX == aeCore.AeStrings[1534]) //major only
                    {
                        Ae5qXj1g.Add(aeCore.AeStrings[1613]);
                    }
                    else if (Ae1b1yX == aeCore.AeStrings[1535]) //minor only
                    {
                        Ae5qXj1g.Add(aeCore.AeStrings[1614]);
                    }
                    else if (Ae1b1yX == aeCore.AeStrings[1536]) //custom
                    {
                        Ae5qXj1g.Add(aeCore.AeStrings[1615]);
                    }
                    else if (Ae1b1yX == aeCore.AeStrings[1537]) //manual 
                    {
                        Ae5qXj1g.Add(aeCore.AeStrings[1616]);

                        if (AeX9x2w == aeCore.AeStrings[274]) // day
                            Ae5qXj1g.Add(aeCore.AeStrings[1617] + Ae3v2j.ToString("yyyy-MM-dd"));
                        else if (AeX9x2w == aeCore.AeStrings[83]) // name
                            Ae5qXj1g.Add(aeCore.AeStrings[1618] + AeYv);

                        if (Ae5k4xx == aeCore.AeStrings[274]) // day 
                            Ae5qXj1g.Add(aeCore.AeStrings[1619] + AeGG.ToString("yyyy-MM-dd"));
                        else if (Ae5k4xx == aeCore.AeStrings[83]) // name
                            Ae5qXj1g.Add(aeCore.AeStrings[1620] + Aeq6jQ);
                    }

                    if (AeQV8x) //include multiple
                        Ae5qXj1g.Add(aeCore.AeStrings[1621]);

                    if (Ae6bV) //MaxProp
                        Ae5qXj1g.Add(aeCore.AeStrings[1622]);

                }
            }

            if (!string.IsNullOrEmpty(AekkQ)) //user ID
                Ae5qXj1g.Add(aeCore.AeStrings[1623] + AekkQ);

            var output3 = await Ae9qWW();

            foreach (var node in output3)
                Ae5qXj1g.Add(aeCore.AeStrings[1624] + node);

            if (Aebyk == aeCore.AeStrings[1542]) // csv
            {
                Ae5qXj1g.Add(aeCore.AeStrings[1625]);
            }
            else
            {
                Ae5qXj1g.Add(aeCore.AeStrings[1355] + AevVZ);
            }


            if (Ae2yK3v == aeCore.AeStrings[270]) // overwrite file
            {
                Ae5qXj1g.Add(aeCore.AeStrings[1626]);
                Ae5qXj1g.Add(aeCore.AeStrings[1627] + AeXkX);
                Ae5qXj1g.Add(aeCore.AeStrings[1628] + AevvJ);
            }

            if (Ae9x3wV == aeCore.AeStrings[274]) // open file when complete
            {
                Ae5qXj1g.Add(aeCore.AeStrings[1629]);
            }

            if (Ae3bzY == aeCore.AeStrings[1544]) // header 
            {
                Ae5qXj1g.Add(aeCore.AeStrings[1630]);
            }

            if (Ae9xWb == aeCore.AeStrings[482]) // CSV + Raw Data
            {
                Ae5qXj1g.Add(aeCore.AeStrings[1631]);
            }

            Ae5qXj1g.Add(aeCore.AeStrings[1632]);

            return true;
        }
    }
}
