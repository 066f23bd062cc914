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
            if (!cts.IsCancellationRequested) aeCore.AeqQ5vK(url);
            return Task.CompletedTask;
        }

        private async Task RunIt(string args)
        {
            try
            {
                try
                {
                    using AeQX2xW aeSQL = new AeQX2xW(AeqYBz.AeJzkX);

                    string request_url = args;

                    await Aev6by(request_url, aeSQL.AeJzkX);
                }
                catch (Exception ex)
                {
                    if (AeY3vW is not null)
                        AeY3vW = "!Exception " + ex?.Message;
                }
            }
            finally
            {
                while (!aeCore.Ae4q3z0kZ)
                    await aeCore.AeQ8jz7v;


                IsBusy = false;
                StateHasChanged();
            }
        }

        private Task<bool> AeVYj() => BuildCommandArguments();
        private async Task<bool> BuildCommandArguments()
        {
            while (!aeCore.Ae4q3z0kZ)
                await aeCore.AeQ8jz7v;


            Ae5qXj1g = new List<string>();

            if (!string.IsNullOrEmpty(AeGwJ))
            {
                Ae5qXj1g.Add(aeCore.g[1547] + AeGwJ);

                Ae5qXj1g.Add(aeCore.g[1548] + AeGwJ);
            }
            else
            {
                Ae5qXj1g.Add(aeCore.g[1549]);

            }

            if (!string.IsNullOrEmpty(AeG3qY))
            {
                Ae5qXj1g.Add(aeCore.g[1550]);

                Ae5qXj1g.Add(aeCore.g[1551] + AeG3qY);
            }
            else if (!string.IsNullOrEmpty(Ae2qKy5j))
            {
                Ae5qXj1g.Add(aeCore.g[1551] + Ae2qKy5j);
            }
            else
            {
                AeY3vW = aeCore.g[1497];

                return false;
            }

            if (!string.IsNullOrEmpty(Aev1b9b?.Trim()))
            {
                Ae5qXj1g.Add(aeCore.g[1552]);

                Ae5qXj1g.Add(aeCore.g[1553] + Aev1b9b?.Trim());
            }
            else if (Ae1qqG is not null)
            {
                Ae5qXj1g.Add(aeCore.g[1553] + Ae1qqG);
            }
            else
            {
                return false;
            }

            if (Ae6gb != aeCore.g[1509])
            {
                if (Ae6gb == aeCore.g[1512]) // day
                {
                    Ae5qXj1g.Add(aeCore.g[1554]);

                    if (AeJ6qy == aeCore.g[1522]) // totals_only
                        Ae5qXj1g.Add(aeCore.g[1555]);
                }
                else if (Ae6gb == aeCore.g[1513]) // week
                {
                    Ae5qXj1g.Add(aeCore.g[1556]);

                    if (AeJ6qy == aeCore.g[1522]) // totals_only
                        Ae5qXj1g.Add(aeCore.g[1555]);
                }
                else if (Ae6gb == aeCore.g[1514]) // month
                {
                    Ae5qXj1g.Add(aeCore.g[1557]);

                    if (AeJ6qy == aeCore.g[1522]) // totals_only
                        Ae5qXj1g.Add(aeCore.g[1555]);
                }
                else if (Ae6gb == aeCore.g[1515]) // quarter
                {
                    Ae5qXj1g.Add(aeCore.g[1558]);

                    if (AeJ6qy == aeCore.g[1522]) // totals_only
                        Ae5qXj1g.Add(aeCore.g[1555]);
                }
                else if (Ae6gb == aeCore.g[1516]) // year
                {
                    Ae5qXj1g.Add(aeCore.g[1559]);

                    if (AeJ6qy == aeCore.g[1522]) // totals_only
                        Ae5qXj1g.Add(aeCore.g[1555]);
                }
                else if (Ae6gb == aeCore.g[1517]) // multiple_days
                {
                    Ae5qXj1g.Add(aeCore.g[1560]);

                    if (AeJ6qy == aeCore.g[1522]) // totals_only
                        Ae5qXj1g.Add(aeCore.g[1555]);
                }
                else if (Ae6gb == aeCore.g[189]) // hour
                {
                    Ae5qXj1g.Add(aeCore.g[1561]);

                    if (AeJ6qy == aeCore.g[1522]) // totals_only
                        Ae5qXj1g.Add(aeCore.g[1555]);
                }
                else if (Ae6gb == aeCore.g[537]) // site
                    Ae5qXj1g.Add(aeCore.g[1562]);
                else if (Ae6gb == aeCore.g[541]) // url
                    Ae5qXj1g.Add(aeCore.g[1563]);
                else if (Ae6gb == aeCore.g[1518]) // dow
                    Ae5qXj1g.Add(aeCore.g[1564]);
                else if (Ae6gb == aeCore.g[1519]) // prev N days
                    Ae5qXj1g.Add(aeCore.g[1565] + Ae3bw6y);
                else if (Ae6gb == aeCore.g[1520]) // last N days
                    Ae5qXj1g.Add(aeCore.g[1566] + Ae3bw6y);
                else if (Ae6gb == aeCore.g[1521]) // next N days
                    Ae5qXj1g.Add(aeCore.g[1567] + Ae3bw6y);

                if (AexyW == aeCore.g[1523]) // all
                    Ae5qXj1g.Add(aeCore.g[1568]);
                else if (AexyW == aeCore.g[1524]) // asc
                    Ae5qXj1g.Add(aeCore.g[1569]);
                else if (AexyW == aeCore.g[1525]) // desc
                    Ae5qXj1g.Add(aeCore.g[1570]);


            }

            var output = await Ae1x0z();

            foreach (var node in output)
            {
                Ae5qXj1g.Add(aeCore.g[1571] + node.Key);

                if (node.Key == aeCore.g[519])
                    AekBq = true; // excludeTotal
            }

            var output2 = await Ae6gJ();

            foreach (var node in output2)
                Ae5qXj1g.Add(aeCore.g[1572] + node.Key);

            if (AeW2g != AeQVBb)
            {
                Ae5qXj1g.Add(aeCore.g[1573] + AeW2g);
                Ae5qXj1g.Add(aeCore.g[1574] + AexGZ);
            }

            if (AeQqK != AeQVBb && AeQqK != Ae0q2xJZ)
            {
                Ae5qXj1g.Add(aeCore.g[1575] + AeQqK);
                Ae5qXj1g.Add(aeCore.g[1576] + Ae9k1xG);
            }

            if (!string.IsNullOrEmpty(Aej7gv))
            {
                Ae5qXj1g.Add(aeCore.g[1577]);
                Ae5qXj1g.Add(aeCore.g[1578] + Aej7gv);
            }
            else if (AeKy != AeQVBb)
            {
                foreach (var key in Connector.Aeqq4gv.Keys)
                {
                    if (key == AeKy)
                    {
                        Ae5qXj1g.Add(aeCore.g[1578] + key);

                        break;
                    }
                }
            }

            if (!string.IsNullOrEmpty(Aejgb))
            {
                Ae5qXj1g.Add(aeCore.g[1579]);
                Ae5qXj1g.Add(aeCore.g[1580] + Aejgb);
            }

            else if (Ae4kW != AeQVBb && Ae4kW != Ae0q2xJZ)
            {
                Ae5qXj1g.Add(aeCore.g[1580] + Ae4kW);
            }

            if (!string.IsNullOrEmpty(AeKKz))
            {
                Ae5qXj1g.Add(aeCore.g[1581]);
                Ae5qXj1g.Add(aeCore.g[1582] + AeKKz);
            }
            else if (AeQqv != AeQVBb && AeQqv != Ae0q2xJZ)
            {
                Ae5qXj1g.Add(aeCore.g[1582] + AeQqv);
            }

            if (!string.IsNullOrEmpty(AeQG9y))
            {
                Ae5qXj1g.Add(aeCore.g[1583]);
                Ae5qXj1g.Add(aeCore.g[1584] + AeQG9y);
            }
            else if (Ae8q9j != AeQVBb)
            {
                foreach (var key in Connector.AeVBX.Keys)
                {
                    if (key == Ae8q9j)
                    {
                        Ae5qXj1g.Add(aeCore.g[1584] + key);

                        break;
                    }
                }
            }

            if (Aebzb == aeCore.g[1529]) // regex
            {
                if (Ae7qjg)
                    Ae5qXj1g.Add(aeCore.g[1585]); // nat filter

                if (Ae9kb)
                    Ae5qXj1g.Add(aeCore.g[1586]); // anon filter

                bool addTotal = false;

                Ae5qXj1g.Add(aeCore.g[1587] + AeYB); // dim filter
                Ae5qXj1g.Add(aeCore.g[1588] + Ae3yy); //val filter 

                if (Aeb5w != AeQVBb) // dom
                {
                    addTotal = true;

                    Ae5qXj1g.Add(aeCore.g[1589] + Aeb5w); //DIM
                    Ae5qXj1g.Add(aeCore.g[1590] + AeX2kJ); //LOGIC 
                }

                if (Aegz != AeQVBb && Aegz != Ae0q2xJZ) // ctry
                {
                    addTotal = true;

                    Ae5qXj1g.Add(aeCore.g[1591] + Aegz); //DIM
                    Ae5qXj1g.Add(aeCore.g[1592] + AexGQ); //LOGIC 
                }

                if (!string.IsNullOrEmpty(Ae7jvj))
                {
                    addTotal = true;

                    Ae5qXj1g.Add(aeCore.g[1593]);
                    Ae5qXj1g.Add(aeCore.g[1594] + Ae7jvj);
                }
                else if (AeJ1b != AeQVBb)
                {
                    foreach (var key in Connector.Aeqq4gv.Keys)
                    {
                        if (key == AeJ1b)
                        {
                            addTotal = true;

                            Ae5qXj1g.Add(aeCore.g[1594] + key);

                            break;
                        }
                    }
                }

                if (!string.IsNullOrEmpty(AeJVX))
                {
                    addTotal = true;

                    Ae5qXj1g.Add(aeCore.g[1595]); //page filter
                    Ae5qXj1g.Add(aeCore.g[1596] + AeJVX); //operator
                }
                else if (Ae4jy != AeQVBb && Ae4jy != Ae0q2xJZ)
                {
                    addTotal = true;

                    Ae5qXj1g.Add(aeCore.g[1596] + Ae4jy); //operator
                }

                if (!string.IsNullOrEmpty(Ae7xGj))
                {
                    addTotal = true;

                    Ae5qXj1g.Add(aeCore.g[1597]); //q filter
                    Ae5qXj1g.Add(aeCore.g[1598] + Ae7xGj); //operator
                }
                else if (Ae9gQ != AeQVBb && Ae9gQ != Ae0q2xJZ)
                {
                    addTotal = true;

                    Ae5qXj1g.Add(aeCore.g[1598] + Ae9gQ); //operator
                }

                if (!string.IsNullOrEmpty(Ae3q2bQ))
                {
                    addTotal = true;

                    Ae5qXj1g.Add(aeCore.g[1599]); //searchAppearance filter
                    Ae5qXj1g.Add(aeCore.g[1600] + Ae3q2bQ); //operator
                }
                else if (AeQZ != AeQVBb)
                {
                    foreach (var key in Connector.AeVBX.Keys)
                    {
                        if (key == AeQZ)
                        {
                            addTotal = true;

                            Ae5qXj1g.Add(aeCore.g[1600] + key);

                            break;
                        }
                    }
                }

                if (addTotal)
                {
                    Ae5qXj1g.Add(aeCore.g[1601]); //TOTAL
                }
            }

            if (AekBq)
                Ae5qXj1g.Add(aeCore.g[1602]);

            if (AeJ6xq)
                Ae5qXj1g.Add(aeCore.g[1603]); //aggregationType

            if (AeK5xY == 0)
            {
                Ae5qXj1g.Add(aeCore.g[1604] + Ae0qQJ); // min imp 
            }
            else
            {
                if (Aejz4b) // custom time span
                {
                    if (AeyKk == aeCore.g[99]) // day 
                        Ae5qXj1g.Add(aeCore.g[1605] + Aej6jz.ToString("yyyy-MM-dd"));
                    else if (AeyKk == aeCore.g[100]) // time 
                        Ae5qXj1g.Add(aeCore.g[1606] + Ae1w7b.Replace(aeCore.g[1533], aeCore.g[116]));
                    else if (AeyKk == aeCore.g[101]) // name 
                        Ae5qXj1g.Add(aeCore.g[1607] + AejV2q);
                }

                if (Ae1qj2w) // CompareWithPreviousTimePeriod
                {
                    Ae5qXj1g.Add(aeCore.g[1608] + AeQ3b2z);
                    Ae5qXj1g.Add(aeCore.g[1609] + AeBb);
                }

                if (Ae1j3bb) // SetResultCustomTimeSpan
                {
                    if (Ae1wg9x == aeCore.g[117]) // day 
                        Ae5qXj1g.Add(aeCore.g[1610] + Ae4jWG.ToString("yyyy-MM-dd"));
                    else if (Ae1wg9x == aeCore.g[118]) // time 
                        Ae5qXj1g.Add(aeCore.g[1611] + Aeq5xq.Replace(aeCore.g[1533], aeCore.g[116]));
                    else if (Ae1wg9x == aeCore.g[119]) // name 
                        Ae5qXj1g.Add(aeCore.g[1612] + Ae8xK0q);
                }
            }

            if (Ae6gb == aeCore.g[1509]) //if not multiplescenariosprev
            {
                if (Ae1b1yX != aeCore.g[1523]) //major and minor
                {
                    if (Ae1b1yX == aeCore.g[1534]) //major only
                    {
                        Ae5qXj1g.Add(aeCore.g[1613]);
                    }
                    else if (Ae1b1yX == aeCore.g[1535]) //minor only
                    {
                        Ae5qXj1g.Add(aeCore.g[1614]);
                    }
                    else if (Ae1b1yX == aeCore.g[1536]) //custom
                    {
                        Ae5qXj1g.Add(aeCore.g[1615]);
                    }
                    else if (Ae1b1yX == aeCore.g[1537]) //manual 
                    {
                        Ae5qXj1g.Add(aeCore.g[1616]);

                        if (AeX9x2w == aeCore.g[274]) // day
                            Ae5qXj1g.Add(aeCore.g[1617] + Ae3v2j.ToString("yyyy-MM-dd"));
                        else if (AeX9x2w == aeCore.g[83]) // name
                            Ae5qXj1g.Add(aeCore.g[1618] + AeYv);

                        if (Ae5k4xx == aeCore.g[274]) // day 
                            Ae5qXj1g.Add(aeCore.g[1619] + AeGG.ToString("yyyy-MM-dd"));
                        else if (Ae5k4xx == aeCore.g[83]) // name
                            Ae5qXj1g.Add(aeCore.g[1620] + Aeq6jQ);
                    }

                    if (AeQV8x) //include multiple
                        Ae5qXj1g.Add(aeCore.g[1621]);

                    if (Ae6bV) //MaxProp
                        Ae5qXj1g.Add(aeCore.g[1622]);

                }
            }

            if (!string.IsNullOrEmpty(AekkQ)) //user ID
                Ae5qXj1g.Add(aeCore.g[1623] + AekkQ);

            var output3 = await Ae9qWW();

            foreach (var node in output3)
                Ae5qXj1g.Add(aeCore.g[1624] + node);

            if (Aebyk == aeCore.g[1542]) // csv
            {
                Ae5qXj1g.Add(aeCore.g[1625]);
            }
            else
            {
                Ae5qXj1g.Add(aeCore.g[1355] + AevVZ);
            }


            if (Ae2yK3v == aeCore.g[270]) // overwrite file
            {
                Ae5qXj1g.Add(aeCore.g[1626]);
                Ae5qXj1g.Add(aeCore.g[1627] + AeXkX);
                Ae5qXj1g.Add(aeCore.g[1628] + AevvJ);
            }

            if (Ae9x3wV == aeCore.g[274]) // open file when complete
            {
                Ae5qXj1g.Add(aeCore.g[1629]);
            }

            if (Ae3bzY == aeCore.g[1544]) // header 
            {
                Ae5qXj1g.Add(aeCore.g[1630]);
            }

            if (Ae9xWb == aeCore.g[482]) // CSV + Raw Data
            {
                Ae5qXj1g.Add(aeCore.g[1631]);
            }

            Ae5qXj1g.Add(aeCore.g[1632]);

            return true;
        }
    }
}
