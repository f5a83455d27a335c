/*
 * Builds the complete HTML goods report as one string. GetHTML first writes the input section from
 * InputData. Then, as ProductInfoViewOptions allow, it writes rate tables and VAT text from
 * RatesContext and non-tariff measures from MNRContext, both queried on the given connection
 * string. The private helpers each append or return one fragment, such as rate and fee tables, act
 * headings and measure lists. Finally the visible page text is normalized and MD5-hashed, and the
 * hex digest is printed as a signature before the footer.
 */
namespace GoodsInfo
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Security.Cryptography;
    using System.Text;
    using Domain;
    using GoodsInfo.Data;
    using GoodsInfo.ProductInfo;
    using HtmlAgilityPack;

    public static class ProductInfoBuilder
    {
        /// <summary>
        /// Needs data.Date set and a connection string on which RatesContext and MNRContext can
        /// query. Returns a whole html document ending with the signature and footer.
        /// </summary>
        public static string GetHTML(string connection, InputData data, ProductInfoViewOptions viewOptions)
        {
            string dirText = GetDirText(data.Direction, data.CodeLat2);
            string matcheTnved = data.Tnved;
            if (!data.Date.HasValue)
            {
                throw new Exception("Дата не указана!");
            }
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<html>");
            sb.AppendLine("<head>");
            sb.AppendLine("<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\">");
            sb.AppendLine("</head>");
            sb.AppendLine("<style type=\"text/css\">");
            sb.AppendLine("ul.dc_ {margin-top: 0;}");
            sb.AppendLine("</style>");
            sb.AppendLine("<body>");
            // Header line with application name, version, catalog version and the report date as
            // two-digit day and month plus four-digit year.
            sb.AppendFormat("<font size=\"2\"><p align=\"right\">Сформировано в программе {0} v {1} Справочники({2})<br>Дата: {3}</p></font>\r\n", new object[] { data.AppName, data.AppVer, data.SpravVer.ToString(), data.Date.Value.ToString("dd.MM.yyyy") });
            sb.AppendFormat("<font size=\"5\"><b><p align=\"center\">{0}</p></b></font>\r\n", viewOptions.Title);
            // The input paragraph ends with a rule; the output paragraph stays open until after
            // the signature.
            sb.AppendLine("<p align=\"left\">");
            sb.AppendLine("<font size=\"5\"><b>Входные данные:</b></font>");
            sb.AppendLine("<br>");
            sb.AppendLine("<br>");
            sb.AppendLine("<font size=\"4\" color=\"blue\"><b>Направление перемещения: </b></font>");
            sb.AppendFormat("<font size=\"4\">{0}</font>\r\n", dirText);
            sb.AppendLine("<br>");
            // The product name row is written only when the name has non-whitespace text. The code
            // and official-name rows are always written, even when empty.
            if (!((data.ProductName == null) || (data.ProductName.Trim().Length <= 0)))
            {
                sb.AppendLine("<font size=\"4\" color=\"blue\"><b>Наименование: </b></font>");
                sb.AppendFormat("<font size=\"4\">{0}</font>\r\n", WebUtility.HtmlEncode(data.ProductName));
                sb.AppendLine("<br>");
            }
            sb.AppendLine("<font size=\"4\" color=\"blue\"><b>Код товара: </b></font>");
            sb.AppendFormat("<font size=\"4\">{0}</font>\r\n", WebUtility.HtmlEncode(matcheTnved));
            sb.AppendLine("<br>");
            sb.AppendLine("<font size=\"4\" color=\"blue\"><b>Наименование по ТНВЭД: </b></font>");
            sb.AppendFormat("<font size=\"4\">{0}</font>\r\n", WebUtility.HtmlEncode(data.TnvedName));
            sb.AppendLine("<br>");
            // The origin country needs both the view option and a non-empty name.
            if (viewOptions.ShowCountryOnInputData && !string.IsNullOrEmpty(data.CountryName))
            {
                sb.AppendLine("<font size=\"4\" color=\"blue\"><b>Страна происхождения: </b></font>");
                sb.AppendFormat("<font size=\"4\">{0}</font>\r\n", WebUtility.HtmlEncode(data.CountryName));
                sb.AppendLine("<br>");
            }
            sb.AppendLine("<hr>");
            sb.AppendLine("</p>");
            sb.AppendLine("<p align=\"left\">");
            sb.AppendLine("<font size=\"5\"><b>Выходные данные:</b></font>");
            sb.AppendLine("<br><br>");
            // The work-country identifier keeps the first value unless CodeLat2 is "KG", which
            // selects the second. The same value goes to both FillData and SelectMNR.
            var workCountryID = System.Guid.Parse("CB260BDC-9CC0-46CC-87B6-756EC8FC43F9");
            if (data.CodeLat2 == "KG")
            {
                workCountryID = System.Guid.Parse("5F5CA456-50EA-42E6-A4AB-C1CA99953357");
            }

            // FillData is called even when ShowRates is off.
            RatesContext context = new RatesContext(connection);
            context.FillData(data.Direction, data.Tnved, data.Date.Value,
                    data.CountryID, workCountryID,
                    data.IsShowHistory);
            if (viewOptions.ShowRates)
            {
                // Import shows five rate tables plus the VAT block; any other direction shows only
                // the export duty table.
                if (data.Direction == Domain.GtdDirectionEnum.Import)
                {
                    RateFormat(sb, context.GetRates(RateType.ImpTax), "Таможенная пошлина");
                    RateFormat(sb, context.GetRates(RateType.ImpExise), "Акциз");
                    RateFormat(sb, context.GetRates(RateType.ImpTaxSafe), "Защитная пошлина");
                    RateFormat(sb, context.GetRates(RateType.Antideping), "Антидемпинговая пошлина");
                    RateFormat(sb, context.GetRates(RateType.Special), "Специальная пошлина");
                    // The VAT block has no table: one line of text, then the government resolution
                    // in italics.
                    sb.AppendLine("<font size=\"4\" color=\"blue\"><b>НДС:</b></font>");
                    sb.AppendLine("<br>");
                    sb.AppendLine("<font size=\"3\">" + context.NDSPayment.Text + "</font>");
                    sb.AppendLine("<br>");
                    sb.AppendLine(string.Format("<font size=\"3\"><i>{0}</i></font>", context.NDSPayment.GovermentResolution));
                    sb.AppendLine("<br><hr>");
                }
                else
                {
                    RateFormat(sb, context.GetRates(RateType.ExpTax), "Таможенная пошлина");
                }
                // The fee section needs ShowSbor and CodeLat2 "KZ", and sits inside the ShowRates
                // branch. Its heading comes from the first fee, and nothing is written when the
                // list is empty.
                if (viewOptions.ShowSbor && data.CodeLat2 == "KZ")
                {
                    if (context.CustomsFee.Count > 0)
                    {
                        sb.AppendLine("<font size=\"4\" color=\"blue\"><b>" + context.CustomsFee[0].Header + ":</b></font>");
                        sb.AppendLine(GetTableSbor(context.CustomsFee));
                        sb.AppendLine("<br><hr>");
                    }
                }
            }
            if (viewOptions.ShowMeras)
            {
                MNRContext mnrContext = new MNRContext(connection);
                // Regime, code and date come from InputData; the work country is the same
                // identifier used for the rates.
                ActList actList = mnrContext.SelectMNR(data.Direction, data.Regime, data.Tnved,
                                data.Date.Value, workCountryID);
                // SelectMNR returns null for dates before 2011. An empty ActList makes every
                // section print its "absent" text instead.
                if (actList == null)
                {
                    actList = new ActList();
                }
                // Each category lists acts newest first by ActStartDate; the last section uses the
                // singular "отсутствует".
                FillMNR(sb, actList.Restrictions.OrderByDescending(a => a.ActStartDate).ToList(),
                "Меры нетарифного регулирования", "отсутствуют");
                sb.AppendLine("<hr>");
                FillMNR(sb, actList.Benefits.OrderByDescending(a => a.ActStartDate).ToList(),
                "Льготы и преференции", "отсутствуют");
                sb.AppendLine("<hr>");
                FillMNR(sb, actList.Notes.OrderByDescending(a => a.ActStartDate).ToList(),
                "Заметки", "отсутствуют");
                sb.AppendLine("<hr>");
                FillMNR(sb, actList.Others.OrderByDescending(a => a.ActStartDate).ToList(),
                "Прочая информация", "отсутствует");
                sb.AppendLine("<hr>");
            }
            // Hashes the page as it stands, closed with end tags in a copy for parsing. The
            // signature line and the footer added afterwards are not covered. The body text is
            // upper-cased and stripped of whitespace before MD5.
            string input = GetMD5(GetSimpleText(GetPlainText(sb + "</p></body></html>")));
            sb.AppendFormat("<font size=\"1\">Цифровая подпись: {0}</font>", input);
            sb.AppendLine("</p>");
            sb.AppendLine("<p><a target=\"_blank\" href=\"http://www.company.example\">Сайт компании: www.company.example</a></p>");
            sb.AppendLine("</body>");
            sb.AppendLine("</html>");
            return sb.ToString();
        }

        /// <summary>
        /// Writes a heading, then the rate table or "отсутствует" for an empty list, then a rule.
        /// </summary>
        private static void RateFormat(StringBuilder sb, List<RateInfo> rateInfoList, string header)
        {
            sb.AppendLine("<font size=\"4\" color=\"blue\"><b>" + header + ":</b></font>");
            sb.AppendLine("<br>");
            if (rateInfoList.Count > 0)
            {
                sb.AppendLine(GetTableRates(rateInfoList));
            }
            else
            {
                sb.AppendLine("<font size=\"3\">отсутствует</font>");
            }
            sb.AppendLine("<br><hr>");
        }

        /// <summary>
        /// Renders the act name as a link opening in a new window when a URL is present, otherwise
        /// as plain blue text.
        /// </summary>
        private static string GetActHeader(string ActName, string ActUrl)
        {
            if (!string.IsNullOrEmpty(ActUrl))
            {
                return "<font size=\"3\"><a href=\"" + ActUrl + "\" target=\"_blank\">" + ActName + "</a></font>";
            }
            return ("<font size=\"3\" color=\"#0000FF\">" + ActName + "</font>");
        }

        /// <summary>
        /// Writes a titled section. Each act gets its heading, an optional "с изменениями" heading
        /// for the child act, and a bulleted list of measures. Each measure carries a nested list
        /// of code comments, or a line break when it has none.
        /// </summary>
        private static void FillMNR(StringBuilder sb, List<ActInfo> actList, string title, string emptyTitle)
        {
            sb.AppendLine("<font size=\"4\" color=\"blue\"><b>" + title + "</b></font>");
            if (actList.Count <= 0)
            {
                sb.AppendLine("<br>");
                sb.AppendLine("<font size=\"3\">" + emptyTitle + "</font>");
            }
            else
            {
                sb.AppendLine("<br>");
                sb.AppendLine("<br>");
                foreach (ActInfo info in actList)
                {
                    sb.AppendLine(GetActHeader(info.ActName, info.ActUrl));
                    if (info.HasChild)
                    {
                        sb.Append("<font size=\"3\">с изменениями </font>");
                        sb.AppendLine(GetActHeader(info.ChildAct.ActName, info.ChildAct.ActUrl));
                    }
                    sb.AppendLine("<ul>");
                    foreach (MeraInfo info2 in info.Meras)
                    {
                        sb.AppendLine("<li><font size=\"3\" color=\"black\">" + info2.MeraName + "</font>");
                        if (info2.CodeComments.Count > 0)
                        {
                            sb.AppendLine("<ul>");
                            foreach (string str in info2.CodeComments)
                            {
                                sb.AppendLine("<li><font size=\"3\" color=\"black\">" + str + "</font>");
                            }
                            sb.AppendLine("</ul>");
                        }
                        else
                        {
                            sb.AppendLine("<br>");
                        }
                    }
                    sb.AppendLine("</ul>");
                }
            }
        }

        /// <summary>
        /// Any code other than "KG", null included, gets the Kazakhstan texts. Any direction other
        /// than Import gets the export text.
        /// </summary>
        private static string GetDirText(GtdDirectionEnum dir, string codeLat2)
        {
            if (codeLat2 == "KG")
            {
                if (dir == GtdDirectionEnum.Import)
                {
                    return "Ввоз в Кыргызскую Республику (Импорт)";
                }
                return "Вывоз из Кыргызской Республики (Экспорт)";
            }

            if (dir == GtdDirectionEnum.Import)
            {
                return "Ввоз в Республику Казахстан (Импорт)";
            }
            return "Вывоз из Республики Казахстан (Экспорт)";

        }

        /// <summary>
        /// Builds a three-column table: rate, valid from, valid to. A rate with a comment or a
        /// country list gets a second row spanning the last two columns, and its rate cell spans
        /// both rows.
        /// </summary>
        private static string GetTableRates(List<RateInfo> rates)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("<table width=\"100%\" border=\"1\" bordercolor=\"black\" cellspacing=\"0\" cellpadding=\"4\" cols=\"3\">");
            builder.AppendLine("<tr bgcolor=\"#E1F2FA\">");
            builder.AppendLine("<td width=\"20%\"><font size=\"3\" color=\"black\"><b>Ставка</font></b></td>");
            builder.AppendLine("<td width=\"40%\"><font size=\"3\" color=\"black\"><b>Действует с</font></b></td>");
            builder.AppendLine("<td width=\"*\"><font size=\"3\" color=\"black\"><b>Действует до</font></b></td>");
            builder.AppendLine("</tr>");
            foreach (RateInfo info in rates)
            {
                bool FCountryList = (info.CountryNames != null) && (info.CountryNames.Count > 0);
                bool FComment = (info.Comment != null) && (info.Comment.Trim().Length > 0);
                bool hasSecondRow = FComment || FCountryList;
                builder.AppendLine("<tr>");
                // Blank rates become a non-breaking space so the cell still renders. Expired rates
                // get a note and gray text.
                string rateStr = ((info.RateString == null) || (info.RateString.Trim().Length == 0)) ? "&nbsp;" : info.RateString;
                if (info.IsOld)
                {
                    rateStr = rateStr + "<BR>(Ставка не действует)";
                }
                // rowspan is 2 exactly when hasSecondRow is set, matching the extra row written
                // below.
                builder.AppendFormat("<td width=\"20%\" rowspan=\"{0}\"><font size=\"3\" color=\"{1}\"><b>{2}</font></b></td>\r\n", hasSecondRow ? "2" : "1", info.IsOld ? "gray" : "black", rateStr);
                builder.AppendFormat("<td width=\"40%\">{0}</td>\r\n", GetRateString(info.BeginDateStr, info.PPBegins));
                builder.AppendFormat("<td width=\"*\">{0}</td>\r\n", GetRateString(info.EndDateStr, info.PPEnds));
                builder.AppendLine("</tr>");
                if (hasSecondRow)
                {
                    builder.AppendLine("<tr>");
                    builder.Append("<td colspan=\"2\"><font size=\"3\" color=\"black\">" + info.Comment + "</font>");
                    // Comma-joined country names follow the comment; anti-dumping rates never show
                    // them.
                    if (FCountryList && (info.RateType != RateType.Antideping))
                    {
                        if (FComment)
                        {
                            builder.Append("<BR>");
                        }
                        builder.Append("<font size=\"3\" color=\"gray\">(Только для: " + string.Join(",", info.CountryNames) + ")</font>");
                    }
                    builder.AppendLine("</td>");
                    builder.AppendLine("</tr>");
                }
            }
            builder.AppendLine("</table>");
            return builder.ToString();
        }

        /// <summary>
        /// Same layout as the rate table, but with one row per fee, top-aligned cells, and the
        /// resolution's Name appended to both dates.
        /// </summary>
        private static string GetTableSbor(List<CustomsFee> list)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("<table width=\"100%\" border=\"1\" bordercolor=\"black\" cellspacing=\"0\" cellpadding=\"4\" cols=\"3\">");
            builder.AppendLine("<tr bgcolor=\"#E1F2FA\">");
            builder.AppendLine("<td width=\"20%\"><font size=\"3\" color=\"black\"><b>Ставка</font></b></td>");
            builder.AppendLine("<td width=\"40%\"><font size=\"3\" color=\"black\"><b>Действует с</font></b></td>");
            builder.AppendLine("<td width=\"*\"><font size=\"3\" color=\"black\"><b>Действует до</font></b></td>");
            builder.AppendLine("</tr>");
            foreach (CustomsFee fee in list)
            {
                builder.AppendLine("<tr>");
                string rateStr = ((fee.Text == null) || (fee.Text.Trim().Length == 0)) ? "&nbsp;" : fee.Text;
                if (fee.IsOld)
                {
                    rateStr = rateStr + "<BR>(Ставка не действует)";
                }
                // rowspan stays 1 because fees never get a second row.
                builder.AppendFormat("<td width=\"20%\" rowspan=\"{0}\" valign=\"top\"><font size=\"3\" color=\"{1}\"><b>{2}</font></b></td>\r\n", "1", fee.IsOld ? "gray" : "black", rateStr);
                builder.AppendFormat("<td width=\"40%\" valign=\"top\">{0}</td>\r\n", GetRateString(fee.BeginDate, fee.PPBegins, true));
                builder.AppendFormat("<td width=\"*\" valign=\"top\">{0}</td>\r\n", GetRateString(fee.EndDate, fee.PPEnds, true));
                builder.AppendLine("</tr>");
            }
            builder.AppendLine("</table>");
            return builder.ToString();
        }

        /// <summary>
        /// Returns a non-breaking space when the date is empty, whatever the resolution holds.
        /// Otherwise it appends the resolution after the date, as a link when it has a URL and as
        /// blue text otherwise. When addName is set, its Name follows.
        /// </summary>
        private static string GetRateString(string dateStr, GovermentInfo govermentInfo, bool addName = false)
        {
            if (string.IsNullOrEmpty(dateStr))
            {
                return "&nbsp;";
            }
            string str = "<font size=\"3\" color=\"black\">" + dateStr + "</font>";
            if (govermentInfo != null)
            {
                if (!string.IsNullOrEmpty(govermentInfo.URL))
                {
                    // The link text is the GovermentInfo object itself, so its ToString decides
                    // what is shown.
                    str = str + "<br><font size=\"3\"><a href=\"" + govermentInfo.URL + "\" target=\"_blank\">" + govermentInfo + "</a></font>";
                }
                else
                {
                    str = str + "<br><font size=\"3\" color=\"#0000FF\">" + govermentInfo + "</font>";
                }
                if (addName && !string.IsNullOrEmpty(govermentInfo.Name))
                {
                    str = str + "&nbsp;<font size=\"3\" color=\"black\">" + govermentInfo.Name + "</font>";
                }
            }
            return str;
        }

        /// <summary>
        /// Parses the HTML with HtmlAgilityPack and returns the concatenated text of the body
        /// element without tags.
        /// </summary>
        private static string GetPlainText(string html)
        {
            HtmlDocument document = new HtmlDocument();
            document.LoadHtml(html);
            return document.DocumentNode.SelectSingleNode("/html/body").InnerText;
        }

        /// <summary>
        /// Normalizes text for hashing: null becomes empty, letters are upper-cased, and CR, LF,
        /// tab and space are removed. For example, "Код товара: 1" becomes "КОДТОВАРА:1".
        /// </summary>
        private static string GetSimpleText(string text)
        {
            if (text == null)
            {
                return string.Empty;
            }
            StringBuilder builder = new StringBuilder(text.ToUpper());
            return builder.Replace("\r", "").Replace("\n", "").Replace("\t", "").Replace(" ", "").ToString();
        }

        /// <summary>
        /// Hashes the UTF-16 little-endian bytes of the text and returns the 16-byte MD5 digest as
        /// 32 uppercase hex characters.
        /// </summary>
        private static string GetMD5(string text)
        {
            MD5 md = MD5.Create();
            byte[] bytes = Encoding.Unicode.GetBytes(text);
            byte[] buffer2 = md.ComputeHash(bytes);
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < buffer2.Length; i++)
            {
                builder.Append(buffer2[i].ToString("X2"));
            }
            return builder.ToString();
        }
    }
}
