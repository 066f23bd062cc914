namespace PririTia.alleLix;

internal partial class Connector
{
    internal Dictionary<string, string> GetCountryNames()
    {
        Dictionary<string, string> col = new Dictionary<string, string>();
        col.Add(aeCore.AeStrings[654], aeCore.AeStrings[655]);
        col.Add(aeCore.AeStrings[656], aeCore.AeStrings[657]);
        col.Add(aeCore.AeStrings[658], aeCore.AeStrings[659]);
        col.Add(aeCore.AeStrings[660], aeCore.AeStrings[661]);
        col.Add(aeCore.AeStrings[662], aeCore.AeStrings[663]);
        col.Add(aeCore.AeStrings[664], aeCore.AeStrings[665]);
        col.Add(aeCore.AeStrings[666], aeCore.AeStrings[667]);
        col.Add(aeCore.AeStrings[668], aeCore.AeStrings[669]);
        col.Add(aeCore.AeStrings[670], aeCore.AeStrings[671]);
        col.Add(aeCore.AeStrings[672], aeCore.AeStrings[673]);
        col.Add(aeCore.AeStrings[674], aeCore.AeStrings[675]);
        col.Add(aeCore.AeStrings[676], aeCore.AeStrings[677]);
        col.Add(aeCore.AeStrings[678], aeCore.AeStrings[679]);
        col.Add(aeCore.AeStrings[680], aeCore.AeStrings[681]);
        col.Add(aeCore.AeStrings[682], aeCore.AeStrings[683]);
        col.Add(aeCore.AeStrings[684], aeCore.AeStrings[685]);
        col.Add(aeCore.AeStrings[686], aeCore.AeStrings[687]);
        col.Add(aeCore.AeStrings[688], aeCore.AeStrings[689]);
        col.Add(aeCore.AeStrings[690], aeCore.AeStrings[691]);
        col.Add(aeCore.AeStrings[692], aeCore.AeStrings[693]);
        col.Add(aeCore.AeStrings[694], aeCore.AeStrings[695]);
        col.Add(aeCore.AeStrings[696], aeCore.AeStrings[697]);
        col.Add(aeCore.AeStrings[698], aeCore.AeStrings[699]);
        col.Add(aeCore.AeStrings[700], aeCore.AeStrings[701]);
        col.Add(aeCore.AeStrings[702], aeCore.AeStrings[703]);
        col.Add(aeCore.AeStrings[704], aeCore.AeStrings[705]);
        col.Add(aeCore.AeStrings[706], aeCore.AeStrings[707]);
        col.Add(aeCore.AeStrings[708], aeCore.AeStrings[709]);
        col.Add(aeCore.AeStrings[710], aeCore.AeStrings[711]);
        col.Add(aeCore.AeStrings[712], aeCore.AeStrings[713]);
        col.Add(aeCore.AeStrings[714], aeCore.AeStrings[715]);
        col.Add(aeCore.AeStrings[716], aeCore.AeStrings[717]);
        col.Add(aeCore.AeStrings[718], aeCore.AeStrings[719]);
        col.Add(aeCore.AeStrings[720], aeCore.AeStrings[721]);
        col.Add(aeCore.AeStrings[722], aeCore.AeStrings[723]);
        col.Add(aeCore.AeStrings[724], aeCore.AeStrings[725]);
        col.Add(aeCore.AeStrings[726], aeCore.AeStrings[727]);
        col.Add(aeCore.AeStrings[728], aeCore.AeStrings[729]);
        col.Add(aeCore.AeStrings[730], aeCore.AeStrings[731]);
        col.Add(aeCore.AeStrings[732], aeCore.AeStrings[733]);
        col.Add(aeCore.AeStrings[734], aeCore.AeStrings[735]);
        col.Add(aeCore.AeStrings[736], aeCore.AeStrings[737]);
        col.Add(aeCore.AeStrings[738], aeCore.AeStrings[739]);
        col.Add(aeCore.AeStrings[740], aeCore.AeStrings[741]);
        col.Add(aeCore.AeStrings[742], aeCore.AeStrings[743]);
        col.Add(aeCore.AeStrings[744], aeCore.AeStrings[745]);
        col.Add(aeCore.AeStrings[746], aeCore.AeStrings[747]);
        col.Add(aeCore.AeStrings[748], aeCore.AeStrings[749]);
        col.Add(aeCore.AeStrings[750], aeCore.AeStrings[751]);
        col.Add(aeCore.AeStrings[752], aeCore.AeStrings[753]);
        col.Add(aeCore.AeStrings[754], aeCore.AeStrings[755]);
        col.Add(aeCore.AeStrings[756], aeCore.AeStrings[757]);
        col.Add(aeCore.AeStrings[758], aeCore.AeStrings[759]);
        col.Add(aeCore.AeStrings[760], aeCore.AeStrings[761]);
        col.Add(aeCore.AeStrings[762], aeCore.AeStrings[763]);
        col.Add(aeCore.AeStrings[764], aeCore.AeStrings[765]);
        col.Add(aeCore.AeStrings[766], aeCore.AeStrings[767]);
        col.Add(aeCore.AeStrings[768], aeCore.AeStrings[769]);
        col.Add(aeCore.AeStrings[770], aeCore.AeStrings[771]);
        col.Add(aeCore.AeStrings[772], aeCore.AeStrings[773]);
        col.Add(aeCore.AeStrings[774], aeCore.AeStrings[775]);
        col.Add(aeCore.AeStrings[776], aeCore.AeStrings[777]);
        col.Add(aeCore.AeStrings[778], aeCore.AeStrings[779]);
        col.Add(aeCore.AeStrings[780], aeCore.AeStrings[781]);
        col.Add(aeCore.AeStrings[782], aeCore.AeStrings[783]);
        col.Add(aeCore.AeStrings[784], aeCore.AeStrings[785]);
        col.Add(aeCore.AeStrings[786], aeCore.AeStrings[787]);
        col.Add(aeCore.AeStrings[788], aeCore.AeStrings[789]);
        col.Add(aeCore.AeStrings[790], aeCore.AeStrings[791]);
        col.Add(aeCore.AeStrings[792], aeCore.AeStrings[793]);
        col.Add(aeCore.AeStrings[794], aeCore.AeStrings[795]);
        col.Add(aeCore.AeStrings[796], aeCore.AeStrings[797]);
        col.Add(aeCore.AeStrings[798], aeCore.AeStrings[799]);
        col.Add(aeCore.AeStrings[800], aeCore.AeStrings[801]);
        col.Add(aeCore.AeStrings[802], aeCore.AeStrings[803]);
        col.Add(aeCore.AeStrings[804], aeCore.AeStrings[805]);
        col.Add(aeCore.AeStrings[806], aeCore.AeStrings[807]);
        col.Add(aeCore.AeStrings[808], aeCore.AeStrings[809]);
        col.Add(aeCore.AeStrings[810], aeCore.AeStrings[811]);
        col.Add(aeCore.AeStrings[812], aeCore.AeStrings[813]);
        col.Add(aeCore.AeStrings[814], aeCore.AeStrings[815]);
        col.Add(aeCore.AeStrings[816], aeCore.AeStrings[817]);
        col.Add(aeCore.AeStrings[818], aeCore.AeStrings[819]);
        col.Add(aeCore.AeStrings[820], aeCore.AeStrings[821]);
        col.Add(aeCore.AeStrings[822], aeCore.AeStrings[823]);
        col.Add(aeCore.AeStrings[824], aeCore.AeStrings[825]);
        col.Add(aeCore.AeStrings[826], aeCore.AeStrings[827]);
        col.Add(aeCore.AeStrings[828], aeCore.AeStrings[829]);
        col.Add(aeCore.AeStrings[830], aeCore.AeStrings[831]);
        col.Add(aeCore.AeStrings[832], aeCore.AeStrings[833]);
        col.Add(aeCore.AeStrings[834], aeCore.AeStrings[835]);
        col.Add(aeCore.AeStrings[836], aeCore.AeStrings[837]);
        col.Add(aeCore.AeStrings[838], aeCore.AeStrings[839]);
        col.Add(aeCore.AeStrings[840], aeCore.AeStrings[841]);
        col.Add(aeCore.AeStrings[842], aeCore.AeStrings[843]);
        col.Add(aeCore.AeStrings[844], aeCore.AeStrings[845]);
        col.Add(aeCore.AeStrings[846], aeCore.AeStrings[847]);
        col.Add(aeCore.AeStrings[848], aeCore.AeStrings[849]);
        col.Add(aeCore.AeStrings[850], aeCore.AeStrings[851]);
        col.Add(aeCore.AeStrings[852], aeCore.AeStrings[853]);
        col.Add(aeCore.AeStrings[854], aeCore.AeStrings[855]);
        col.Add(aeCore.AeStrings[856], aeCore.AeStrings[857]);
        col.Add(aeCore.AeStrings[858], aeCore.AeStrings[859]);
        col.Add(aeCore.AeStrings[860], aeCore.AeStrings[861]);
        col.Add(aeCore.AeStrings[862], aeCore.AeStrings[863]);
        col.Add(aeCore.AeStrings[864], aeCore.AeStrings[865]);
        col.Add(aeCore.AeStrings[866], aeCore.AeStrings[867]);
        col.Add(aeCore.AeStrings[868], aeCore.AeStrings[869]);
        col.Add(aeCore.AeStrings[870], aeCore.AeStrings[871]);
        col.Add(aeCore.AeStrings[872], aeCore.AeStrings[873]);
        col.Add(aeCore.AeStrings[874], aeCore.AeStrings[875]);
        col.Add(aeCore.AeStrings[876], aeCore.AeStrings[877]);
        col.Add(aeCore.AeStrings[878], aeCore.AeStrings[879]);
        col.Add(aeCore.AeStrings[880], aeCore.AeStrings[881]);
        col.Add(aeCore.AeStrings[882], aeCore.AeStrings[883]);
        col.Add(aeCore.AeStrings[884], aeCore.AeStrings[885]);
        col.Add(aeCore.AeStrings[886], aeCore.AeStrings[887]);
        col.Add(aeCore.AeStrings[888], aeCore.AeStrings[889]);
        col.Add(aeCore.AeStrings[890], aeCore.AeStrings[891]);
        col.Add(aeCore.AeStrings[892], aeCore.AeStrings[893]);
        col.Add(aeCore.AeStrings[894], aeCore.AeStrings[895]);
        col.Add(aeCore.AeStrings[896], aeCore.AeStrings[897]);
        col.Add(aeCore.AeStrings[898], aeCore.AeStrings[899]);
        col.Add(aeCore.AeStrings[900], aeCore.AeStrings[901]);
        col.Add(aeCore.AeStrings[902], aeCore.AeStrings[903]);
        col.Add(aeCore.AeStrings[904], aeCore.AeStrings[905]);
        col.Add(aeCore.AeStrings[906], aeCore.AeStrings[907]);
        col.Add(aeCore.AeStrings[908], aeCore.AeStrings[909]);
        col.Add(aeCore.AeStrings[910], aeCore.AeStrings[911]);
        col.Add(aeCore.AeStrings[912], aeCore.AeStrings[913]);
        col.Add(aeCore.AeStrings[914], aeCore.AeStrings[915]);
        col.Add(aeCore.AeStrings[916], aeCore.AeStrings[917]);
        col.Add(aeCore.AeStrings[918], aeCore.AeStrings[919]);
        col.Add(aeCore.AeStrings[920], aeCore.AeStrings[921]);
        col.Add(aeCore.AeStrings[922], aeCore.AeStrings[923]);
        col.Add(aeCore.AeStrings[924], aeCore.AeStrings[925]);
        col.Add(aeCore.AeStrings[926], aeCore.AeStrings[927]);
        col.Add(aeCore.AeStrings[928], aeCore.AeStrings[929]);
        col.Add(aeCore.AeStrings[930], aeCore.AeStrings[931]);
        col.Add(aeCore.AeStrings[932], aeCore.AeStrings[933]);
        col.Add(aeCore.AeStrings[934], aeCore.AeStrings[935]);
        col.Add(aeCore.AeStrings[936], aeCore.AeStrings[937]);
        col.Add(aeCore.AeStrings[938], aeCore.AeStrings[939]);
        col.Add(aeCore.AeStrings[940], aeCore.AeStrings[941]);
        col.Add(aeCore.AeStrings[942], aeCore.AeStrings[943]);
        col.Add(aeCore.AeStrings[944], aeCore.AeStrings[945]);
        col.Add(aeCore.AeStrings[946], aeCore.AeStrings[947]);
        col.Add(aeCore.AeStrings[948], aeCore.AeStrings[949]);
        col.Add(aeCore.AeStrings[950], aeCore.AeStrings[951]);
        col.Add(aeCore.AeStrings[952], aeCore.AeStrings[953]);
        col.Add(aeCore.AeStrings[954], aeCore.AeStrings[955]);
        col.Add(aeCore.AeStrings[956], aeCore.AeStrings[957]);
        col.Add(aeCore.AeStrings[958], aeCore.AeStrings[959]);
        col.Add(aeCore.AeStrings[960], aeCore.AeStrings[961]);
        col.Add(aeCore.AeStrings[962], aeCore.AeStrings[963]);
        col.Add(aeCore.AeStrings[964], aeCore.AeStrings[965]);
        col.Add(aeCore.AeStrings[966], aeCore.AeStrings[967]);
        col.Add(aeCore.AeStrings[968], aeCore.AeStrings[969]);
        col.Add(aeCore.AeStrings[970], aeCore.AeStrings[971]);
        col.Add(aeCore.AeStrings[972], aeCore.AeStrings[973]);
        col.Add(aeCore.AeStrings[974], aeCore.AeStrings[975]);
        col.Add(aeCore.AeStrings[976], aeCore.AeStrings[977]);
        col.Add(aeCore.AeStrings[978], aeCore.AeStrings[979]);
        col.Add(aeCore.AeStrings[980], aeCore.AeStrings[981]);
        col.Add(aeCore.AeStrings[982], aeCore.AeStrings[983]);
        col.Add(aeCore.AeStrings[984], aeCore.AeStrings[985]);
        col.Add(aeCore.AeStrings[986], aeCore.AeStrings[987]);
        col.Add(aeCore.AeStrings[988], aeCore.AeStrings[989]);
        col.Add(aeCore.AeStrings[990], aeCore.AeStrings[991]);
        col.Add(aeCore.AeStrings[992], aeCore.AeStrings[993]);
        col.Add(aeCore.AeStrings[994], aeCore.AeStrings[995]);
        col.Add(aeCore.AeStrings[996], aeCore.AeStrings[997]);
        col.Add(aeCore.AeStrings[998], aeCore.AeStrings[999]);
        col.Add(aeCore.AeStrings[1000], aeCore.AeStrings[1001]);
        col.Add(aeCore.AeStrings[1002], aeCore.AeStrings[1003]);
        col.Add(aeCore.AeStrings[1004], aeCore.AeStrings[1005]);
        col.Add(aeCore.AeStrings[1006], aeCore.AeStrings[1007]);
        col.Add(aeCore.AeStrings[1008], aeCore.AeStrings[1009]);
        col.Add(aeCore.AeStrings[1010], aeCore.AeStrings[1011]);
        col.Add(aeCore.AeStrings[1012], aeCore.AeStrings[1013]);
        col.Add(aeCore.AeStrings[1014], aeCore.AeStrings[1015]);
        col.Add(aeCore.AeStrings[1016], aeCore.AeStrings[1017]);
        col.Add(aeCore.AeStrings[1018], aeCore.AeStrings[1019]);
        col.Add(aeCore.AeStrings[1020], aeCore.AeStrings[1021]);
        col.Add(aeCore.AeStrings[1022], aeCore.AeStrings[1023]);
        col.Add(aeCore.AeStrings[1024], aeCore.AeStrings[1025]);
        col.Add(aeCore.AeStrings[1026], aeCore.AeStrings[1027]);
        col.Add(aeCore.AeStrings[1028], aeCore.AeStrings[1029]);
        col.Add(aeCore.AeStrings[1030], aeCore.AeStrings[1031]);
        col.Add(aeCore.AeStrings[1032], aeCore.AeStrings[1033]);
        col.Add(aeCore.AeStrings[1034], aeCore.AeStrings[1035]);
        col.Add(aeCore.AeStrings[1036], aeCore.AeStrings[1037]);
        col.Add(aeCore.AeStrings[1038], aeCore.AeStrings[1039]);
        col.Add(aeCore.AeStrings[1040], aeCore.AeStrings[1041]);
        col.Add(aeCore.AeStrings[1042], aeCore.AeStrings[1043]);
        col.Add(aeCore.AeStrings[1044], aeCore.AeStrings[1045]);
        col.Add(aeCore.AeStrings[1046], aeCore.AeStrings[1047]);
        col.Add(aeCore.AeStrings[1048], aeCore.AeStrings[1049]);
        col.Add(aeCore.AeStrings[1050], aeCore.AeStrings[1051]);
        col.Add(aeCore.AeStrings[1052], aeCore.AeStrings[1053]);
        col.Add(aeCore.AeStrings[1054], aeCore.AeStrings[1055]);
        col.Add(aeCore.AeStrings[1056], aeCore.AeStrings[1057]);
        col.Add(aeCore.AeStrings[1058], aeCore.AeStrings[1059]);
        col.Add(aeCore.AeStrings[1060], aeCore.AeStrings[1061]);
        col.Add(aeCore.AeStrings[1062], aeCore.AeStrings[1063]);
        col.Add(aeCore.AeStrings[1064], aeCore.AeStrings[1065]);
        col.Add(aeCore.AeStrings[1066], aeCore.AeStrings[1067]);
        col.Add(aeCore.AeStrings[1068], aeCore.AeStrings[1069]);
        col.Add(aeCore.AeStrings[1070], aeCore.AeStrings[1071]);
        col.Add(aeCore.AeStrings[1072], aeCore.AeStrings[1073]);
        col.Add(aeCore.AeStrings[1074], aeCore.AeStrings[1075]);
        col.Add(aeCore.AeStrings[1076], aeCore.AeStrings[1077]);
        col.Add(aeCore.AeStrings[1078], aeCore.AeStrings[1079]);
        col.Add(aeCore.AeStrings[1080], aeCore.AeStrings[1081]);
        col.Add(aeCore.AeStrings[1082], aeCore.AeStrings[1083]);
        col.Add(aeCore.AeStrings[1084], aeCore.AeStrings[1085]);
        col.Add(aeCore.AeStrings[1086], aeCore.AeStrings[1087]);
        col.Add(aeCore.AeStrings[1088], aeCore.AeStrings[1089]);
        col.Add(aeCore.AeStrings[1090], aeCore.AeStrings[1091]);
        col.Add(aeCore.AeStrings[1092], aeCore.AeStrings[1093]);
        col.Add(aeCore.AeStrings[1094], aeCore.AeStrings[1095]);
        col.Add(aeCore.AeStrings[1096], aeCore.AeStrings[1097]);
        col.Add(aeCore.AeStrings[1098], aeCore.AeStrings[1099]);
        col.Add(aeCore.AeStrings[1100], aeCore.AeStrings[1101]);
        col.Add(aeCore.AeStrings[1102], aeCore.AeStrings[1103]);
        col.Add(aeCore.AeStrings[1104], aeCore.AeStrings[1105]);
        col.Add(aeCore.AeStrings[1106], aeCore.AeStrings[1107]);
        col.Add(aeCore.AeStrings[1108], aeCore.AeStrings[1109]);
        col.Add(aeCore.AeStrings[1110], aeCore.AeStrings[1111]);
        col.Add(aeCore.AeStrings[1112], aeCore.AeStrings[1113]);
        col.Add(aeCore.AeStrings[1114], aeCore.AeStrings[1115]);
        col.Add(aeCore.AeStrings[1116], aeCore.AeStrings[1117]);
        col.Add(aeCore.AeStrings[1118], aeCore.AeStrings[1119]);
        col.Add(aeCore.AeStrings[1120], aeCore.AeStrings[1121]);
        col.Add(aeCore.AeStrings[1122], aeCore.AeStrings[1123]);
        col.Add(aeCore.AeStrings[1124], aeCore.AeStrings[1125]);
        col.Add(aeCore.AeStrings[1126], aeCore.AeStrings[1127]);
        col.Add(aeCore.AeStrings[1128], aeCore.AeStrings[1129]);
        col.Add(aeCore.AeStrings[1130], aeCore.AeStrings[1131]);
        col.Add(aeCore.AeStrings[1132], aeCore.AeStrings[1133]);
        col.Add(aeCore.AeStrings[1134], aeCore.AeStrings[1135]);
        col.Add(aeCore.AeStrings[1136], aeCore.AeStrings[1137]);
        col.Add(aeCore.AeStrings[1138], aeCore.AeStrings[1139]);
        col.Add(aeCore.AeStrings[1140], aeCore.AeStrings[1141]);
        col.Add(aeCore.AeStrings[1142], aeCore.AeStrings[1143]);
        col.Add(aeCore.AeStrings[1144], aeCore.AeStrings[1145]);
        col.Add(aeCore.AeStrings[1146], aeCore.AeStrings[1147]);
        col.Add(aeCore.AeStrings[1148], aeCore.AeStrings[1149]);
        col.Add(aeCore.AeStrings[1150], aeCore.AeStrings[1151]);
        col.Add(aeCore.AeStrings[1152], aeCore.AeStrings[1153]);
        col.Add(aeCore.AeStrings[1154], aeCore.AeStrings[1155]);
        
        return col;
    }

    private void Ae0jqzy()
    {
        
    }

    private async Task<string> GetStartDateAsync(string format, DateTime referenceDate, CancellationTokenSource cts)
    {
        if (cts.IsCancellationRequested) return null;
        var fixedStart = Query.GetString(aeCore.AeStrings[99]);
        var relativeStart = Query.GetString(aeCore.AeStrings[100]);
        var startSetting = Query.GetString(aeCore.AeStrings[101], format);
        
        if(string.IsNullOrEmpty(startSetting)) startSetting = Query.GetString(aeCore.AeStrings[102], format);
        if (!string.IsNullOrEmpty(fixedStart)) return fixedStart;
        
        if (!string.IsNullOrEmpty(relativeStart))
        {
            var today = DateTime.Today;
            if (relativeStart.Equals(aeCore.AeStrings[103], StringComparison.Ordinal))
            {
                return today.ToString(format);
            }
            else if (relativeStart.Equals(aeCore.AeStrings[1156], StringComparison.Ordinal))
            {
                return referenceDate.ToString(format);
            }
            else if (relativeStart.Equals(aeCore.AeStrings[104], StringComparison.Ordinal))
            {
                today = today.AddDays(-1);
                return today.ToString(format);
            }
            else if (relativeStart.Equals(aeCore.AeStrings[105], StringComparison.Ordinal))
            {
                var offset = 0 - (int)referenceDate.DayOfWeek;
                var newDate = referenceDate.AddDays(offset);
                return newDate.ToString(format);
            }
            else if (relativeStart.Equals(aeCore.AeStrings[106], StringComparison.Ordinal))
            {
                int offset = 1 - (int)referenceDate.DayOfWeek;
                if (offset > 0) offset -= 7;
                var newDate = referenceDate.AddDays(offset);
                return newDate.ToString(format);
            }
            else if (relativeStart.StartsWith(aeCore.AeStrings[107], StringComparison.Ordinal))
            {
                int offset = 1 - referenceDate.Day;
                var newDate = referenceDate.AddDays(offset);
                return newDate.ToString(format);
            }
            else if (relativeStart.StartsWith(aeCore.AeStrings[108], StringComparison.Ordinal))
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
            else if (relativeStart.StartsWith(aeCore.AeStrings[109], StringComparison.Ordinal))
            {
                var newDate = new DateTime(referenceDate.Year, 1, 1);
                return newDate.ToString(format);
            }
            else if (relativeStart.Equals(aeCore.AeStrings[110], StringComparison.Ordinal))
            {
                var offset = 0 - (int)referenceDate.DayOfWeek;
                var newDate = referenceDate.AddDays(offset - 7);
                return newDate.ToString(format);
            }
            else if (relativeStart.Equals(aeCore.AeStrings[111], StringComparison.Ordinal))
            {
                var offset = 1 - (int)referenceDate.DayOfWeek;
                if (offset > 0) offset -= 7;
                var newDate = referenceDate.AddDays(offset - 7);
                return newDate.ToString(format);
            }
            else if (relativeStart.Equals(aeCore.AeStrings[112], StringComparison.Ordinal))
            {
                int offset = 1 - referenceDate.Day;
                var newDate = referenceDate.AddDays(offset);
                newDate = newDate.AddMonths(-1);
                return newDate.ToString(format);
            }
            else if (relativeStart.StartsWith(aeCore.AeStrings[113], StringComparison.Ordinal))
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
            else if (relativeStart.StartsWith(aeCore.AeStrings[114], StringComparison.Ordinal))
            {
                var newDate = new DateTime(referenceDate.Year - 1, 1, 1);
                return newDate.ToString(format);
            }
        }
        else if (!string.IsNullOrEmpty(startSetting))
        {
            if (startSetting.Contains(aeCore.AeStrings[66]))
            {
                return await Query.ResolveReferenceAsync(startSetting, aeCore.AeDateFormat, cts);
            }
            else return startSetting;
        }

        return aeCore.AeStrings[116];
    }

    private async Task<string> GetEndDateAsync(string format, DateTime referenceDate, CancellationTokenSource cts)
    {
        if (cts.IsCancellationRequested) return null;
        var today = DateTime.Today;
        string fixedEnd = Query.GetString(aeCore.AeStrings[117]);
        var relativeEnd = Query.GetString(aeCore.AeStrings[118]); 
        var endSetting = Query.GetString(aeCore.AeStrings[119], format);
        if (string.IsNullOrEmpty(endSetting)) endSetting = Query.GetString(aeCore.AeStrings[120], format);
      
        if (!string.IsNullOrEmpty(fixedEnd)) return fixedEnd;
        
        if (!string.IsNullOrEmpty(relativeEnd))
        {
            if (relativeEnd.Equals(aeCore.AeStrings[103], StringComparison.Ordinal)) return today.ToString(format);
            else if (relativeEnd.Equals(aeCore.AeStrings[1156], StringComparison.Ordinal)) return referenceDate.ToString(format);
            else if (relativeEnd.Equals(aeCore.AeStrings[104], StringComparison.Ordinal))
            {
                today = today.AddDays(-1);
                return today.ToString(format);
            }
            else if (relativeEnd.Equals(aeCore.AeStrings[105], StringComparison.Ordinal))
            {
                var offset = 6 - (int)referenceDate.DayOfWeek;
                if (offset < 0) offset += 7;
                var newDate = referenceDate.AddDays(offset);
                return newDate.ToString(format);
            }
            else if (relativeEnd.Equals(aeCore.AeStrings[106], StringComparison.Ordinal))
            {
                var offset = 0 - (int)referenceDate.DayOfWeek;
                if(offset < 0) offset += 7;
                var newDate = referenceDate.AddDays(offset);
                return newDate.ToString(format);
            }
            else if (relativeEnd.StartsWith(aeCore.AeStrings[107], StringComparison.Ordinal))
            {
                var date = new DateTime(referenceDate.Year, referenceDate.Month, 1);
                date = date.AddMonths(1);
                date = date.AddDays(-1);
                return date.ToString(format);
            }
            else if (relativeEnd.StartsWith(aeCore.AeStrings[108], StringComparison.Ordinal))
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
            else if (relativeEnd.StartsWith(aeCore.AeStrings[109], StringComparison.Ordinal))
            {
                var newDate = new DateTime(referenceDate.Year, 12, 31);
                return newDate.ToString(format);
            }
            else if (relativeEnd.Equals(aeCore.AeStrings[110], StringComparison.Ordinal))
            {
                var offset = (int)referenceDate.DayOfWeek - 0;
                offset += 1;
                var newDate = referenceDate.AddDays(-offset);
                return newDate.ToString(format);
            }
            else if (relativeEnd.Equals(aeCore.AeStrings[111], StringComparison.Ordinal))
            {
                var offset = ((int)referenceDate.DayOfWeek + 6) % 7 + 1;
                var newDate = referenceDate.AddDays(-offset);
                return newDate.ToString(format);
            }
            else if (relativeEnd.Equals(aeCore.AeStrings[112], StringComparison.Ordinal))
            {
                var date = new DateTime(referenceDate.Year, referenceDate.Month, 1);
                date = date.AddDays(-1);
                return date.ToString(format);
            }
            else if (relativeEnd.StartsWith(aeCore.AeStrings[113], StringComparison.Ordinal))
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
            else if (relativeEnd.StartsWith(aeCore.AeStrings[114], StringComparison.Ordinal))
            {
                var newDate = new DateTime(referenceDate.Year - 1, 12, 31);
                return newDate.ToString(format);
            }
        }
        else if (!string.IsNullOrEmpty(endSetting))
        {
            if (endSetting.Contains(aeCore.AeStrings[66]))
            {
                return await Query.ResolveReferenceAsync(endSetting, aeCore.AeDateFormat, cts);
            }
            else return endSetting;
        }

        return aeCore.AeStrings[116];
    }
}
