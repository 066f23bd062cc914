namespace PririTia.alleLix;

internal partial class Connector
{
    internal Dictionary<string, string> Ae6xx9v()
    {
        Dictionary<string, string> col = new Dictionary<string, string>();
        col.Add(aeCore.g[654], aeCore.g[655]);
        col.Add(aeCore.g[656], aeCore.g[657]);
        col.Add(aeCore.g[658], aeCore.g[659]);
        col.Add(aeCore.g[660], aeCore.g[661]);
        col.Add(aeCore.g[662], aeCore.g[663]);
        col.Add(aeCore.g[664], aeCore.g[665]);
        col.Add(aeCore.g[666], aeCore.g[667]);
        col.Add(aeCore.g[668], aeCore.g[669]);
        col.Add(aeCore.g[670], aeCore.g[671]);
        col.Add(aeCore.g[672], aeCore.g[673]);
        col.Add(aeCore.g[674], aeCore.g[675]);
        col.Add(aeCore.g[676], aeCore.g[677]);
        col.Add(aeCore.g[678], aeCore.g[679]);
        col.Add(aeCore.g[680], aeCore.g[681]);
        col.Add(aeCore.g[682], aeCore.g[683]);
        col.Add(aeCore.g[684], aeCore.g[685]);
        col.Add(aeCore.g[686], aeCore.g[687]);
        col.Add(aeCore.g[688], aeCore.g[689]);
        col.Add(aeCore.g[690], aeCore.g[691]);
        col.Add(aeCore.g[692], aeCore.g[693]);
        col.Add(aeCore.g[694], aeCore.g[695]);
        col.Add(aeCore.g[696], aeCore.g[697]);
        col.Add(aeCore.g[698], aeCore.g[699]);
        col.Add(aeCore.g[700], aeCore.g[701]);
        col.Add(aeCore.g[702], aeCore.g[703]);
        col.Add(aeCore.g[704], aeCore.g[705]);
        col.Add(aeCore.g[706], aeCore.g[707]);
        col.Add(aeCore.g[708], aeCore.g[709]);
        col.Add(aeCore.g[710], aeCore.g[711]);
        col.Add(aeCore.g[712], aeCore.g[713]);
        col.Add(aeCore.g[714], aeCore.g[715]);
        col.Add(aeCore.g[716], aeCore.g[717]);
        col.Add(aeCore.g[718], aeCore.g[719]);
        col.Add(aeCore.g[720], aeCore.g[721]);
        col.Add(aeCore.g[722], aeCore.g[723]);
        col.Add(aeCore.g[724], aeCore.g[725]);
        col.Add(aeCore.g[726], aeCore.g[727]);
        col.Add(aeCore.g[728], aeCore.g[729]);
        col.Add(aeCore.g[730], aeCore.g[731]);
        col.Add(aeCore.g[732], aeCore.g[733]);
        col.Add(aeCore.g[734], aeCore.g[735]);
        col.Add(aeCore.g[736], aeCore.g[737]);
        col.Add(aeCore.g[738], aeCore.g[739]);
        col.Add(aeCore.g[740], aeCore.g[741]);
        col.Add(aeCore.g[742], aeCore.g[743]);
        col.Add(aeCore.g[744], aeCore.g[745]);
        col.Add(aeCore.g[746], aeCore.g[747]);
        col.Add(aeCore.g[748], aeCore.g[749]);
        col.Add(aeCore.g[750], aeCore.g[751]);
        col.Add(aeCore.g[752], aeCore.g[753]);
        col.Add(aeCore.g[754], aeCore.g[755]);
        col.Add(aeCore.g[756], aeCore.g[757]);
        col.Add(aeCore.g[758], aeCore.g[759]);
        col.Add(aeCore.g[760], aeCore.g[761]);
        col.Add(aeCore.g[762], aeCore.g[763]);
        col.Add(aeCore.g[764], aeCore.g[765]);
        col.Add(aeCore.g[766], aeCore.g[767]);
        col.Add(aeCore.g[768], aeCore.g[769]);
        col.Add(aeCore.g[770], aeCore.g[771]);
        col.Add(aeCore.g[772], aeCore.g[773]);
        col.Add(aeCore.g[774], aeCore.g[775]);
        col.Add(aeCore.g[776], aeCore.g[777]);
        col.Add(aeCore.g[778], aeCore.g[779]);
        col.Add(aeCore.g[780], aeCore.g[781]);
        col.Add(aeCore.g[782], aeCore.g[783]);
        col.Add(aeCore.g[784], aeCore.g[785]);
        col.Add(aeCore.g[786], aeCore.g[787]);
        col.Add(aeCore.g[788], aeCore.g[789]);
        col.Add(aeCore.g[790], aeCore.g[791]);
        col.Add(aeCore.g[792], aeCore.g[793]);
        col.Add(aeCore.g[794], aeCore.g[795]);
        col.Add(aeCore.g[796], aeCore.g[797]);
        col.Add(aeCore.g[798], aeCore.g[799]);
        col.Add(aeCore.g[800], aeCore.g[801]);
        col.Add(aeCore.g[802], aeCore.g[803]);
        col.Add(aeCore.g[804], aeCore.g[805]);
        col.Add(aeCore.g[806], aeCore.g[807]);
        col.Add(aeCore.g[808], aeCore.g[809]);
        col.Add(aeCore.g[810], aeCore.g[811]);
        col.Add(aeCore.g[812], aeCore.g[813]);
        col.Add(aeCore.g[814], aeCore.g[815]);
        col.Add(aeCore.g[816], aeCore.g[817]);
        col.Add(aeCore.g[818], aeCore.g[819]);
        col.Add(aeCore.g[820], aeCore.g[821]);
        col.Add(aeCore.g[822], aeCore.g[823]);
        col.Add(aeCore.g[824], aeCore.g[825]);
        col.Add(aeCore.g[826], aeCore.g[827]);
        col.Add(aeCore.g[828], aeCore.g[829]);
        col.Add(aeCore.g[830], aeCore.g[831]);
        col.Add(aeCore.g[832], aeCore.g[833]);
        col.Add(aeCore.g[834], aeCore.g[835]);
        col.Add(aeCore.g[836], aeCore.g[837]);
        col.Add(aeCore.g[838], aeCore.g[839]);
        col.Add(aeCore.g[840], aeCore.g[841]);
        col.Add(aeCore.g[842], aeCore.g[843]);
        col.Add(aeCore.g[844], aeCore.g[845]);
        col.Add(aeCore.g[846], aeCore.g[847]);
        col.Add(aeCore.g[848], aeCore.g[849]);
        col.Add(aeCore.g[850], aeCore.g[851]);
        col.Add(aeCore.g[852], aeCore.g[853]);
        col.Add(aeCore.g[854], aeCore.g[855]);
        col.Add(aeCore.g[856], aeCore.g[857]);
        col.Add(aeCore.g[858], aeCore.g[859]);
        col.Add(aeCore.g[860], aeCore.g[861]);
        col.Add(aeCore.g[862], aeCore.g[863]);
        col.Add(aeCore.g[864], aeCore.g[865]);
        col.Add(aeCore.g[866], aeCore.g[867]);
        col.Add(aeCore.g[868], aeCore.g[869]);
        col.Add(aeCore.g[870], aeCore.g[871]);
        col.Add(aeCore.g[872], aeCore.g[873]);
        col.Add(aeCore.g[874], aeCore.g[875]);
        col.Add(aeCore.g[876], aeCore.g[877]);
        col.Add(aeCore.g[878], aeCore.g[879]);
        col.Add(aeCore.g[880], aeCore.g[881]);
        col.Add(aeCore.g[882], aeCore.g[883]);
        col.Add(aeCore.g[884], aeCore.g[885]);
        col.Add(aeCore.g[886], aeCore.g[887]);
        col.Add(aeCore.g[888], aeCore.g[889]);
        col.Add(aeCore.g[890], aeCore.g[891]);
        col.Add(aeCore.g[892], aeCore.g[893]);
        col.Add(aeCore.g[894], aeCore.g[895]);
        col.Add(aeCore.g[896], aeCore.g[897]);
        col.Add(aeCore.g[898], aeCore.g[899]);
        col.Add(aeCore.g[900], aeCore.g[901]);
        col.Add(aeCore.g[902], aeCore.g[903]);
        col.Add(aeCore.g[904], aeCore.g[905]);
        col.Add(aeCore.g[906], aeCore.g[907]);
        col.Add(aeCore.g[908], aeCore.g[909]);
        col.Add(aeCore.g[910], aeCore.g[911]);
        col.Add(aeCore.g[912], aeCore.g[913]);
        col.Add(aeCore.g[914], aeCore.g[915]);
        col.Add(aeCore.g[916], aeCore.g[917]);
        col.Add(aeCore.g[918], aeCore.g[919]);
        col.Add(aeCore.g[920], aeCore.g[921]);
        col.Add(aeCore.g[922], aeCore.g[923]);
        col.Add(aeCore.g[924], aeCore.g[925]);
        col.Add(aeCore.g[926], aeCore.g[927]);
        col.Add(aeCore.g[928], aeCore.g[929]);
        col.Add(aeCore.g[930], aeCore.g[931]);
        col.Add(aeCore.g[932], aeCore.g[933]);
        col.Add(aeCore.g[934], aeCore.g[935]);
        col.Add(aeCore.g[936], aeCore.g[937]);
        col.Add(aeCore.g[938], aeCore.g[939]);
        col.Add(aeCore.g[940], aeCore.g[941]);
        col.Add(aeCore.g[942], aeCore.g[943]);
        col.Add(aeCore.g[944], aeCore.g[945]);
        col.Add(aeCore.g[946], aeCore.g[947]);
        col.Add(aeCore.g[948], aeCore.g[949]);
        col.Add(aeCore.g[950], aeCore.g[951]);
        col.Add(aeCore.g[952], aeCore.g[953]);
        col.Add(aeCore.g[954], aeCore.g[955]);
        col.Add(aeCore.g[956], aeCore.g[957]);
        col.Add(aeCore.g[958], aeCore.g[959]);
        col.Add(aeCore.g[960], aeCore.g[961]);
        col.Add(aeCore.g[962], aeCore.g[963]);
        col.Add(aeCore.g[964], aeCore.g[965]);
        col.Add(aeCore.g[966], aeCore.g[967]);
        col.Add(aeCore.g[968], aeCore.g[969]);
        col.Add(aeCore.g[970], aeCore.g[971]);
        col.Add(aeCore.g[972], aeCore.g[973]);
        col.Add(aeCore.g[974], aeCore.g[975]);
        col.Add(aeCore.g[976], aeCore.g[977]);
        col.Add(aeCore.g[978], aeCore.g[979]);
        col.Add(aeCore.g[980], aeCore.g[981]);
        col.Add(aeCore.g[982], aeCore.g[983]);
        col.Add(aeCore.g[984], aeCore.g[985]);
        col.Add(aeCore.g[986], aeCore.g[987]);
        col.Add(aeCore.g[988], aeCore.g[989]);
        col.Add(aeCore.g[990], aeCore.g[991]);
        col.Add(aeCore.g[992], aeCore.g[993]);
        col.Add(aeCore.g[994], aeCore.g[995]);
        col.Add(aeCore.g[996], aeCore.g[997]);
        col.Add(aeCore.g[998], aeCore.g[999]);
        col.Add(aeCore.g[1000], aeCore.g[1001]);
        col.Add(aeCore.g[1002], aeCore.g[1003]);
        col.Add(aeCore.g[1004], aeCore.g[1005]);
        col.Add(aeCore.g[1006], aeCore.g[1007]);
        col.Add(aeCore.g[1008], aeCore.g[1009]);
        col.Add(aeCore.g[1010], aeCore.g[1011]);
        col.Add(aeCore.g[1012], aeCore.g[1013]);
        col.Add(aeCore.g[1014], aeCore.g[1015]);
        col.Add(aeCore.g[1016], aeCore.g[1017]);
        col.Add(aeCore.g[1018], aeCore.g[1019]);
        col.Add(aeCore.g[1020], aeCore.g[1021]);
        col.Add(aeCore.g[1022], aeCore.g[1023]);
        col.Add(aeCore.g[1024], aeCore.g[1025]);
        col.Add(aeCore.g[1026], aeCore.g[1027]);
        col.Add(aeCore.g[1028], aeCore.g[1029]);
        col.Add(aeCore.g[1030], aeCore.g[1031]);
        col.Add(aeCore.g[1032], aeCore.g[1033]);
        col.Add(aeCore.g[1034], aeCore.g[1035]);
        col.Add(aeCore.g[1036], aeCore.g[1037]);
        col.Add(aeCore.g[1038], aeCore.g[1039]);
        col.Add(aeCore.g[1040], aeCore.g[1041]);
        col.Add(aeCore.g[1042], aeCore.g[1043]);
        col.Add(aeCore.g[1044], aeCore.g[1045]);
        col.Add(aeCore.g[1046], aeCore.g[1047]);
        col.Add(aeCore.g[1048], aeCore.g[1049]);
        col.Add(aeCore.g[1050], aeCore.g[1051]);
        col.Add(aeCore.g[1052], aeCore.g[1053]);
        col.Add(aeCore.g[1054], aeCore.g[1055]);
        col.Add(aeCore.g[1056], aeCore.g[1057]);
        col.Add(aeCore.g[1058], aeCore.g[1059]);
        col.Add(aeCore.g[1060], aeCore.g[1061]);
        col.Add(aeCore.g[1062], aeCore.g[1063]);
        col.Add(aeCore.g[1064], aeCore.g[1065]);
        col.Add(aeCore.g[1066], aeCore.g[1067]);
        col.Add(aeCore.g[1068], aeCore.g[1069]);
        col.Add(aeCore.g[1070], aeCore.g[1071]);
        col.Add(aeCore.g[1072], aeCore.g[1073]);
        col.Add(aeCore.g[1074], aeCore.g[1075]);
        col.Add(aeCore.g[1076], aeCore.g[1077]);
        col.Add(aeCore.g[1078], aeCore.g[1079]);
        col.Add(aeCore.g[1080], aeCore.g[1081]);
        col.Add(aeCore.g[1082], aeCore.g[1083]);
        col.Add(aeCore.g[1084], aeCore.g[1085]);
        col.Add(aeCore.g[1086], aeCore.g[1087]);
        col.Add(aeCore.g[1088], aeCore.g[1089]);
        col.Add(aeCore.g[1090], aeCore.g[1091]);
        col.Add(aeCore.g[1092], aeCore.g[1093]);
        col.Add(aeCore.g[1094], aeCore.g[1095]);
        col.Add(aeCore.g[1096], aeCore.g[1097]);
        col.Add(aeCore.g[1098], aeCore.g[1099]);
        col.Add(aeCore.g[1100], aeCore.g[1101]);
        col.Add(aeCore.g[1102], aeCore.g[1103]);
        col.Add(aeCore.g[1104], aeCore.g[1105]);
        col.Add(aeCore.g[1106], aeCore.g[1107]);
        col.Add(aeCore.g[1108], aeCore.g[1109]);
        col.Add(aeCore.g[1110], aeCore.g[1111]);
        col.Add(aeCore.g[1112], aeCore.g[1113]);
        col.Add(aeCore.g[1114], aeCore.g[1115]);
        col.Add(aeCore.g[1116], aeCore.g[1117]);
        col.Add(aeCore.g[1118], aeCore.g[1119]);
        col.Add(aeCore.g[1120], aeCore.g[1121]);
        col.Add(aeCore.g[1122], aeCore.g[1123]);
        col.Add(aeCore.g[1124], aeCore.g[1125]);
        col.Add(aeCore.g[1126], aeCore.g[1127]);
        col.Add(aeCore.g[1128], aeCore.g[1129]);
        col.Add(aeCore.g[1130], aeCore.g[1131]);
        col.Add(aeCore.g[1132], aeCore.g[1133]);
        col.Add(aeCore.g[1134], aeCore.g[1135]);
        col.Add(aeCore.g[1136], aeCore.g[1137]);
        col.Add(aeCore.g[1138], aeCore.g[1139]);
        col.Add(aeCore.g[1140], aeCore.g[1141]);
        col.Add(aeCore.g[1142], aeCore.g[1143]);
        col.Add(aeCore.g[1144], aeCore.g[1145]);
        col.Add(aeCore.g[1146], aeCore.g[1147]);
        col.Add(aeCore.g[1148], aeCore.g[1149]);
        col.Add(aeCore.g[1150], aeCore.g[1151]);
        col.Add(aeCore.g[1152], aeCore.g[1153]);
        col.Add(aeCore.g[1154], aeCore.g[1155]);
        
        return col;
    }

    private void Ae0jqzy()
    {
        
    }

    private async Task<string> Ae6bvB(string format, DateTime referenceDate, CancellationTokenSource cts)
    {
        if (cts.IsCancellationRequested) return null;
        var fixedStart = AeQZGx.Ae8qqx0b(aeCore.g[99]);
        var relativeStart = AeQZGx.Ae8qqx0b(aeCore.g[100]);
        var startSetting = AeQZGx.Ae8qqx0b(aeCore.g[101], format);
        
        if(string.IsNullOrEmpty(startSetting)) startSetting = AeQZGx.Ae8qqx0b(aeCore.g[102], format);
        if (!string.IsNullOrEmpty(fixedStart)) return fixedStart;
        
        if (!string.IsNullOrEmpty(relativeStart))
        {
            var today = DateTime.Today;
            if (relativeStart.Equals(aeCore.g[103], StringComparison.Ordinal))
            {
                return today.ToString(format);
            }
            else if (relativeStart.Equals(aeCore.g[1156], StringComparison.Ordinal))
            {
                return referenceDate.ToString(format);
            }
            else if (relativeStart.Equals(aeCore.g[104], StringComparison.Ordinal))
            {
                today = today.AddDays(-1);
                return today.ToString(format);
            }
            else if (relativeStart.Equals(aeCore.g[105], StringComparison.Ordinal))
            {
                var offset = 0 - (int)referenceDate.DayOfWeek;
                var newDate = referenceDate.AddDays(offset);
                return newDate.ToString(format);
            }
            else if (relativeStart.Equals(aeCore.g[106], StringComparison.Ordinal))
            {
                int offset = 1 - (int)referenceDate.DayOfWeek;
                if (offset > 0) offset -= 7;
                var newDate = referenceDate.AddDays(offset);
                return newDate.ToString(format);
            }
            else if (relativeStart.StartsWith(aeCore.g[107], StringComparison.Ordinal))
            {
                int offset = 1 - referenceDate.Day;
                var newDate = referenceDate.AddDays(offset);
                return newDate.ToString(format);
            }
            else if (relativeStart.StartsWith(aeCore.g[108], StringComparison.Ordinal))
            {
                var month = referenceDate.Month;
                if (month < 4)
                {
                    var newDate = new DateTime(referenceDate.Year, 1, 1);
                    return newDate.ToString(format);
                }
                else if (month < 7)
                {
                    var newDate = new DateTime(referenceDate.Year, 4, 1);
                    return newDate.ToString(format);
                }
                else if (month < 10)
                {
                    var newDate = new DateTime(referenceDate.Year, 7, 1);
                    return newDate.ToString(format);
                }
                else
                {
                    var newDate = new DateTime(referenceDate.Year, 10, 1);
                    return newDate.ToString(format);
                }
            }
            else if (relativeStart.StartsWith(aeCore.g[109], StringComparison.Ordinal))
            {
                var newDate = new DateTime(referenceDate.Year, 1, 1);
                return newDate.ToString(format);
            }
            else if (relativeStart.Equals(aeCore.g[110], StringComparison.Ordinal))
            {
                var offset = 0 - (int)referenceDate.DayOfWeek;
                var newDate = referenceDate.AddDays(offset - 7);
                return newDate.ToString(format);
            }
            else if (relativeStart.Equals(aeCore.g[111], StringComparison.Ordinal))
            {
                var offset = 1 - (int)referenceDate.DayOfWeek;
                if (offset > 0) offset -= 7;
                var newDate = referenceDate.AddDays(offset - 7);
                return newDate.ToString(format);
            }
            else if (relativeStart.Equals(aeCore.g[112], StringComparison.Ordinal))
            {
                int offset = 1 - referenceDate.Day;
                var newDate = referenceDate.AddDays(offset);
                newDate = newDate.AddMonths(-1);
                return newDate.ToString(format);
            }
            else if (relativeStart.StartsWith(aeCore.g[113], StringComparison.Ordinal))
            {
                var month = referenceDate.Month;
                if (month < 4)
                {
                    var newDate = new DateTime(referenceDate.Year - 1, 10, 1);
                    return newDate.ToString(format);
                }
                else if (month < 7)
                {
                    var newDate = new DateTime(referenceDate.Year, 1, 1);
                    return newDate.ToString(format);
                }
                else if (month < 10)
                {
                    var newDate = new DateTime(referenceDate.Year, 4, 1);
                    return newDate.ToString(format);
                }
                else
                {
                    var newDate = new DateTime(referenceDate.Year, 7, 1);
                    return newDate.ToString(format);
                }
            }
            else if (relativeStart.StartsWith(aeCore.g[114], StringComparison.Ordinal))
            {
                var newDate = new DateTime(referenceDate.Year - 1, 1, 1);
                return newDate.ToString(format);
            }
        }
        else if (!string.IsNullOrEmpty(startSetting))
        {
            if (startSetting.Contains(aeCore.g[66]))
            {
                return await AeQZGx.Ae2xVW(startSetting, "yyyy-MM-dd", cts);
            }
            else return startSetting;
        }

        return aeCore.g[116];
    }

    private async Task<string> Aeyg0y(string format, DateTime referenceDate, CancellationTokenSource cts)
    {
        if (cts.IsCancellationRequested) return null;
        var today = DateTime.Today;
        string fixedEnd = AeQZGx.Ae8qqx0b(aeCore.g[117]);
        var relativeEnd = AeQZGx.Ae8qqx0b(aeCore.g[118]); 
        var endSetting = AeQZGx.Ae8qqx0b(aeCore.g[119], format);
        if (string.IsNullOrEmpty(endSetting)) endSetting = AeQZGx.Ae8qqx0b(aeCore.g[120], format);
      
        if (!string.IsNullOrEmpty(fixedEnd)) return fixedEnd;
        
        if (!string.IsNullOrEmpty(relativeEnd))
        {
            if (relativeEnd.Equals(aeCore.g[103], StringComparison.Ordinal)) return today.ToString(format);
            else if (relativeEnd.Equals(aeCore.g[1156], StringComparison.Ordinal)) return referenceDate.ToString(format);
            else if (relativeEnd.Equals(aeCore.g[104], StringComparison.Ordinal))
            {
                today = today.AddDays(-1);
                return today.ToString(format);
            }
            else if (relativeEnd.Equals(aeCore.g[105], StringComparison.Ordinal))
            {
                var offset = 6 - (int)referenceDate.DayOfWeek;
                if (offset < 0) offset += 7;
                var newDate = referenceDate.AddDays(offset);
                return newDate.ToString(format);
            }
            else if (relativeEnd.Equals(aeCore.g[106], StringComparison.Ordinal))
            {
                var offset = 0 - (int)referenceDate.DayOfWeek;
                if(offset < 0) offset += 7;
                var newDate = referenceDate.AddDays(offset);
                return newDate.ToString(format);
            }
            else if (relativeEnd.StartsWith(aeCore.g[107], StringComparison.Ordinal))
            {
                var date = new DateTime(referenceDate.Year, referenceDate.Month, 1);
                date = date.AddMonths(1);
                date = date.AddDays(-1);
                return date.ToString(format);
            }
            else if (relativeEnd.StartsWith(aeCore.g[108], StringComparison.Ordinal))
            {
                var month = referenceDate.Month;
                if (month < 4)
                {
                    var newDate = new DateTime(referenceDate.Year, 3, 31);
                    return newDate.ToString(format);
                }
                else if (month < 7)
                {
                    var newDate = new DateTime(referenceDate.Year, 6, 30);
                    return newDate.ToString(format);
                }
                else if (month < 10)
                {
                    var newDate = new DateTime(referenceDate.Year, 9, 30);
                    return newDate.ToString(format);
                }
                else
                {
                    var newDate = new DateTime(referenceDate.Year, 12, 31);
                    return newDate.ToString(format);
                }
            }
            else if (relativeEnd.StartsWith(aeCore.g[109], StringComparison.Ordinal))
            {
                var newDate = new DateTime(referenceDate.Year, 12, 31);
                return newDate.ToString(format);
            }
            else if (relativeEnd.Equals(aeCore.g[110], StringComparison.Ordinal))
            {
                var offset = (int)referenceDate.DayOfWeek - 0;
                offset += 1;
                var newDate = referenceDate.AddDays(-offset);
                return newDate.ToString(format);
            }
            else if (relativeEnd.Equals(aeCore.g[111], StringComparison.Ordinal))
            {
                var offset = ((int)referenceDate.DayOfWeek + 6) % 7 + 1;
                var newDate = referenceDate.AddDays(-offset);
                return newDate.ToString(format);
            }
            else if (relativeEnd.Equals(aeCore.g[112], StringComparison.Ordinal))
            {
                var date = new DateTime(referenceDate.Year, referenceDate.Month, 1);
                date = date.AddDays(-1);
                return date.ToString(format);
            }
            else if (relativeEnd.StartsWith(aeCore.g[113], StringComparison.Ordinal))
            {
                var month = referenceDate.Month;
                if (month < 4)
                {
                    var newDate = new DateTime(referenceDate.Year - 1, 12, 31);
                    return newDate.ToString(format);
                }
                else if (month < 7)
                {
                    var newDate = new DateTime(referenceDate.Year, 3, 31);
                    return newDate.ToString(format);
                }
                else if (month < 10)
                {
                    var newDate = new DateTime(referenceDate.Year, 6, 30);
                    return newDate.ToString(format);
                }
                else
                {
                    var newDate = new DateTime(referenceDate.Year, 9, 30);
                    return newDate.ToString(format);
                }
            }
            else if (relativeEnd.StartsWith(aeCore.g[114], StringComparison.Ordinal))
            {
                var newDate = new DateTime(referenceDate.Year - 1, 12, 31);
                return newDate.ToString(format);
            }
        }
        else if (!string.IsNullOrEmpty(endSetting))
        {
            if (endSetting.Contains(aeCore.g[66]))
            {
                return await AeQZGx.Ae2xVW(endSetting, "yyyy-MM-dd", cts);
            }
            else return endSetting;
        }

        return aeCore.g[116];
    }
}
