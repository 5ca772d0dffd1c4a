/*
 * Keeps an in-memory full-text index and searches it. Append stores each entry's metadata in
 * hash_file under a slot number derived from its id. It then cuts the lowercased text into
 * one-character terms for non-ASCII characters, and into letter/digit words plus their substrings,
 * adding each as a posting (slot, offset) to the shared term table hash. Search runs the query
 * through Analyzer and WordsParser, keeps slots holding every required token, and drops slots
 * matched by excluded groups. It then filters by slot kind and read permission, scores each slot
 * with TermEvalute plus density, position, age and length terms, and returns the hits sorted by
 * score.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using static ZenroTia.Entity.XDocuments;
using ZenroTia.Entity;

public enum UserStyle
{
    Local,
    Remote,
    Administrator = 99,
    Superior = 100
}
public enum BlogStyle
{
    Weibo,
    Public,
    Project,
    Private,
    Department,
    // other names the pages use for the same stored IDSTYLE numbers; All (0) is "no filter"
    Personal = Private,
    Mine = Private,
    DepartNotice = Department,
    Changable = Project,
    All = 0
}
public enum SystemStyle
{
    Local,
    Remote,
    Office
}
public enum FieldStyle
{
    vString,
    vDateTime,
    vInteger,
    vReal
}
public enum DocumentStyle
{
    Unknow = 0,
    Picture = 1,
    Office = 2
}

#region WEIBO FILE SEARCH

/// <summary>
/// One posting: the slot number built in Append and the character offset where a term starts in
/// that entry's text.
/// </summary>
public sealed class IndexInfo
{
    public IndexInfo()
    {
    }
    public IndexInfo(int id, int p)
    {
        this.Index = id;
        this.Position = p;
    }
    public int Index = 0;
    public int Position = 0;
}
/// <summary>
/// A term with all of its postings; the same slot appears once per occurrence of the term in its
/// text.
/// </summary>
public sealed class TermInfo
{
    public TermInfo()
    {
    }
    public string Word = "";
    public List<IndexInfo> IndexList = new List<IndexInfo>();
}
/// <summary>
/// Scratch record TermEvalute keeps per query token: its offsets in one slot, how many of them have
/// a following token close enough (FitCount), and an offset that led to a match on the group's last
/// token (First, -1 when none).
/// </summary>
public class OffsetInfo
{
    public OffsetInfo()
    {
    }
    public int FitCount = 0;
    public int First = -1;
    public List<int> Items = new List<int>();
}
/// <summary>
/// A query token and the largest gap, in characters, that TermEvalute allows from this token's
/// offset to a following token's offset.
/// </summary>
public class AnalyzerInfo
{
    public AnalyzerInfo()
    {
    }
    public int Distance = 0;
    public string Words = "";
}
/// <summary>
/// One query group: Words is the group text prefixed with its sign, Items the tokens WordsParser
/// produced from it.
/// </summary>
public class AnalyzerList
{
    public AnalyzerList()
    {
    }
    public string Words = "";
    public List<AnalyzerInfo> Items = new List<AnalyzerInfo>();
}
/// <summary>
/// Metadata stored per slot in hash_file; Index keeps the caller's id, File the value returned by
/// XDocuments.Entity.CheckCode (0 when no url was given), and Length the full text length used for
/// scoring.
/// </summary>
public sealed class IndexedFileInfo
{
    public IndexedFileInfo()
    {
    }
    public IndexedFileInfo(int id, int f, int style, int prj, int dpt, int user, DateTime d, int len)
    {
        this.Index = id;
        this.File = f;
        this.Style = style;
        this.Project = prj;
        this.Department = dpt;
        this.User = user;
        this.Create = d;
        this.Length = len;
    }
    public int Index = 0;
    public int File = 0;
    public int Length = 0;
    public int Style = 0;
    public int User = 0;
    public int Project = 0;
    public int Department = 0;
    public DateTime Create = DateTime.Now;
}
/// <summary>
/// One search hit; Search fills Index with the caller's id recovered from the slot, Position with
/// the first phrase offset, and Scalar with the score the list is sorted by.
/// </summary>
public sealed class ResultInfo
{
    public ResultInfo()
    {
    }
    public int Index = 0;
    public int File = 0;
    public int Position = 0;
    public int Offset = 0;//找到的始末位置。
    public double Scalar = 100;
    public DateTime Create = DateTime.Now;
}
public static class XLucene
{
    /// <summary>
    /// Term text mapped to its TermInfo; postings from every Append call accumulate here.
    /// </summary>
    static Hashtable hash = new Hashtable();
    /// <summary>
    /// Slot number (see Append) mapped to its IndexedFileInfo.
    /// </summary>
    static Hashtable hash_file = new Hashtable();
    /// <summary>
    /// Shortest letter/digit run that becomes a term; single letters or digits are not indexed or
    /// searched.
    /// </summary>
    static int EnglishLow = 2;
    /// <summary>
    /// Longest letter/digit run read as one word; a longer run is cut here and the rest starts a
    /// new word.
    /// </summary>
    static int EnglishHigh = 32;
    /// <summary>
    /// Only the first this many UTF-16 units of a text are indexed, while the full length is still
    /// stored for scoring.
    /// </summary>
    static int DocLengthMax = 10240;
    /// <summary>
    /// Adds one entry's text to the index. Ids below 1 and texts shorter than two characters are
    /// ignored. Calling it again with the same id does not replace the earlier entry but takes
    /// another slot, so both stay searchable.
    /// </summary>
    public static void Append(int id, string url, int style, int prj, int dpt, int user, DateTime date, string content)
    {
        if (id < 1) return;
        if (content.Length < 2) return;
        int n = 0;
        if (url.Length > 0)
        {
            n = XDocuments.Entity.CheckCode(user,id, url.ToLower());
        }
        // Slot base is the id minus 200000000, times 1000: for id 200000123 the string is
        // "0000123" plus "000", parsed as 123000. Search reverses this, and the last three digits
        // are left free for repeat entries.
        int idReg = int.Parse(string.Format("{0:D7}", (id - 200000000)) + "000");
        // If the base slot is taken, the first free one among base+1 to base+999 is used; slots
        // ending in 000 hold the first Append for an id, and Search's searchStyle tells the two
        // kinds apart.
        if (hash_file[idReg] == null)
        {
            hash_file.Add(idReg, new IndexedFileInfo(id, n, style, prj, dpt, user, date, content.Length));
        }
        else
        {
            for (int i = 1; i < 1000; i++)
            {
                idReg++;
                if (hash_file[idReg] == null)
                {
                    hash_file.Add(idReg, new IndexedFileInfo(id, n, style, prj, dpt, user, date, content.Length));
                    break;
                }
            }
        }
        // Lowercasing matches Analyzer, which lowercases the query, and IsAlpha, which accepts
        // only lowercase letters.
        content = content.ToLower();

        System.Text.ASCIIEncoding asciiEncoding = new System.Text.ASCIIEncoding();
        // ASCII encoding turns every non-ASCII char into '?' (63); each half of a surrogate pair
        // (an emoji) is made a '?' first, so there is one byte per UTF-16 unit and byte i lines up
        // with content[i]. A trailing space ends the last alphanumeric run.
        byte[] b = asciiEncoding.GetBytes(System.Text.RegularExpressions.Regex.Replace(content, "[\uD800-\uDFFF]", "?") + " ");
        for (int i = 0; i < b.Length && i < DocLengthMax; i++)
        {
            // Any non-ASCII character, and a literal '?', becomes a term on its own at its offset,
            // so Chinese text is matched one character at a time.
            if (b[i] == 63)//汉
            {
                AddTerm(idReg, content.Substring(i, 1), i);
            }
            else if (IsAlpha(b[i]))//分割后面
            {
                int enLen = 0;
                int pos = i;
                StringBuilder en = new StringBuilder();
                // The trailing space added above is not alphanumeric, so the run always stops
                // before the end of the array.
                while (IsAlpha(b[i]) && i < b.Length && enLen < EnglishHigh)
                {
                    en.Append(content.Substring(i, 1));
                    enLen++;
                    i++;
                }
                string word = en.ToString();
                if (word.Length >= EnglishLow)
                {
                    AddTerm(idReg, word, pos);
                    // Besides the whole word, every substring of length 2 or more that ends before
                    // the word's last character is added at its own offset: "abcd" yields "abcd",
                    // "ab", "abc" and "bc", so a query "cd" or "bcd" does not find it.
                    for (int subi = 0; subi < word.Length - EnglishLow; subi++)
                    {
                        for (int subj = EnglishLow; subj < word.Length; subj++)
                        {
                            if (subi + subj < word.Length)
                            {
                                AddTerm(idReg, word.Substring(subi, subj), pos + subi);
                            }
                        }
                    }
                }
                // Steps back so the for loop's increment lands on the character that ended the
                // run.
                i--;
            }
        }
    }
    /// <summary>
    /// True only for ASCII digits and lowercase letters; texts and queries reach it already
    /// lowercased.
    /// </summary>
    static bool IsAlpha(byte v)
    {
        if (v >= (byte)'0' && v <= (byte)'9') return true;
        if (v >= (byte)'a' && v <= (byte)'z') return true;
        return false;
    }
    /// <summary>
    /// Adds one posting; each occurrence adds its own, and Search counts them for word density.
    /// </summary>
    static void AddTerm(int id, string word, int pos)
    {
        if (hash[word] == null)
        {
            TermInfo t = new TermInfo();
            t.Word = word;
            t.IndexList.Add(new IndexInfo(id, pos));
            hash.Add(word, t);
        }
        else
        {
            TermInfo t = (TermInfo)hash[word];
            t.IndexList.Add(new IndexInfo(id, pos));
        }
    }
    /// <summary>
    /// Cuts a query group into tokens the way Append cuts text, but without substrings. Each
    /// token's Distance is the given distance or, when that is 0 (quoted text), the token's length
    /// plus one, allowing one separator: in the phrase "ab cd", "ab" gets 3 and "cd" is found at
    /// offset +3.
    /// </summary>
    static List<AnalyzerInfo> WordsParser(int distance, string str)
    {
        List<AnalyzerInfo> list = new List<AnalyzerInfo>();
        int v = distance;
        System.Text.ASCIIEncoding asciiEncoding = new System.Text.ASCIIEncoding();
        byte[] b = asciiEncoding.GetBytes(System.Text.RegularExpressions.Regex.Replace(str, "[\uD800-\uDFFF]", "?") + " ");
        StringBuilder en = new StringBuilder();
        for (int i = 0; i < b.Length; i++)
        {
            // A character directly followed by a space gets Distance 32 (the code of a space)
            // instead; the appended trailing space is left out of this check, and distance returns
            // to the passed value after each added token.
            if (i < b.Length - 2 && b[i + 1] == (byte)' ') { distance = (int)' '; }
            if (b[i] == 63)//汉
            {
                AnalyzerInfo ai = new AnalyzerInfo();
                ai.Words = str.Substring(i, 1);
                ai.Distance = (distance == 0 ? ai.Words.Length + 1 : distance);
                list.Add(ai);
                distance = v;
            }
            else if (IsAlpha(b[i]))//分割后面
            {
                int len = 0;
                en.Remove(0, en.Length);
                while (IsAlpha(b[i]) && i < b.Length && len < EnglishHigh)
                {
                    en.Append(str.Substring(i, 1));
                    len++;
                    i++;
                }
                if (len >= EnglishLow)
                {
                    AnalyzerInfo ai = new AnalyzerInfo();
                    ai.Words = en.ToString();
                    ai.Distance = (distance == 0 ? ai.Words.Length + 1 : distance);

                    list.Add(ai);
                    distance = v;
                }
                i--;
            }
        }
        return list;
    }
    /// <summary>
    /// Splits a query into groups, each prefixed "+" (required) or "-" (excluded). Spaces are put
    /// before +/- and runs of spaces are collapsed to one, so "a-b" becomes the groups "+a" and
    /// "-b"; a quoted "a-b" stays one required phrase.
    /// </summary>
    public static List<AnalyzerList> Analyzer(string words)
    {
        List<AnalyzerList> terms = new List<AnalyzerList>();

        //替换掉多余的空格
        words = words.Replace("+", " +").Trim();
        words = words.Replace("-", " -").ToLower();
        for (; ; ) { if (words.IndexOf("  ") < 0) break; words = words.Replace("  ", " "); }
        StringBuilder swords = new StringBuilder();
        string m = "+";
        // Unquoted groups let the next token start up to 16 characters after the previous one.
        int distance = 16;
        bool quoted = false;
        for (int i = 0; i < words.Length; i++)
        {
            string v = words.Substring(i, 1);
            // Inside quotes a "+" or "-" is part of the phrase (a hyphenated word), not a new group.
            if ((v == "+" || v == "-") && !quoted)
            {
                // The sign applies to the text that follows; since a space was inserted before
                // every + and -, the text before it was already flushed under the previous sign.
                m = v;
                if (swords.Length > 0)
                {
                    AnalyzerList ai = new AnalyzerList();
                    ai.Words = m + swords.ToString();
                    ai.Items = WordsParser(distance, swords.ToString());
                    terms.Add(ai);
                    swords.Remove(0, swords.Length);
                }
                continue;
            }
            else if (v == "\"")
            {
                if (quoted)
                {
                    quoted = false;
                    if (swords.Length > 0)
                    {
                        AnalyzerList ai = new AnalyzerList();
                        ai.Words = m + swords.ToString();
                        ai.Items = WordsParser(distance, swords.ToString());
                        terms.Add(ai);
                        swords.Remove(0, swords.Length);
                    }
                }
                else
                {
                    quoted = true;
                    // From the first opening quote on, groups are parsed with distance 0, i.e. as
                    // exact phrases.
                    distance = 0;
                }
            }
            else
            {
                if (v == " ")
                {
                    if (quoted)
                    {
                        swords.Append(" ");
                        continue;
                    }
                    else
                    {
                        if (swords.Length > 0)
                        {
                            AnalyzerList ai = new AnalyzerList();
                            ai.Words = m + swords.ToString();
                            ai.Items = WordsParser(distance, swords.ToString());
                            terms.Add(ai);
                            swords.Remove(0, swords.Length);
                        }
                        // A minus covers only the next space-separated group; after it the sign
                        // returns to required.
                        if (m == "-")
                        {
                            m = "+";
                        }
                    }
                }
                else
                {
                    swords.Append(v);
                }
            }
        }
        // Flushes the last group, including text after an unclosed quote.
        if (swords.Length > 0)
        {
            AnalyzerList ai = new AnalyzerList();
            ai.Words = m + swords.ToString();
            ai.Items = WordsParser(distance, swords.ToString());
            terms.Add(ai);
            swords.Remove(0, swords.Length);
        }
        return terms;
    }
    /// <summary>
    /// Returns matching entries, best score first. searchStyle 1 keeps only slots ending in 000, 2
    /// only the others, any other value both; a user above 0 also limits hits to what
    /// XBlogs.CanRead allows. An empty query, or any required token absent from the index, gives an
    /// empty list.
    /// </summary>
    public static List<ResultInfo> Search(int user, string words, int searchStyle)
    {
        List<ResultInfo> list = new List<ResultInfo>();
        List<AnalyzerList> terms = Analyzer(words);
        if (terms.Count == 0)
        {
            return list;
        }

        // dict maps a slot to its required-token postings as "group:token:offset," entries; iCount
        // counts those postings.
        Hashtable dict = new Hashtable();//id=>int:wordid:pos
        Hashtable iCount = new Hashtable();//id=>int
        // n counts required groups only and x the token within a group, so n + x == 0 marks the
        // very first required token.
        int n = 0;
        foreach (AnalyzerList item in terms)
        {
            if (item.Words.StartsWith("-"))
            {
                continue;
            }
            int x = 0;
            foreach (AnalyzerInfo v in item.Items)
            {
                string q = v.Words;
                if (hash[q] == null)
                {
                    dict.Clear();
                    iCount.Clear();
                    list.Clear();
                    return list;
                }
                else
                {
                    //find all item in dictory
                    TermInfo term = (TermInfo)hash[q];
                    if (term.IndexList.Count == 0)
                    {
                        dict.Clear();
                        iCount.Clear();
                        list.Clear();
                        return list;
                    }
                    Hashtable thisIDS = new Hashtable();
                    foreach (IndexInfo ii in term.IndexList)
                    {
                        if (dict[ii.Index] == null)//新的文档编号
                        {
                            // Only the first required token adds slots; later tokens just extend
                            // postings of slots already present.
                            if ((n + x) == 0)
                            {
                                dict.Add(ii.Index, (n + ":" + x + ":" + ii.Position + ","));
                                iCount.Add(ii.Index, 1);
                            }
                        }
                        else//已存文档编号
                        {
                            int iitotal = (int)iCount[ii.Index];
                            iCount[ii.Index] = ++iitotal;
                            string z = (string)dict[ii.Index];
                            dict[ii.Index] = z + (n + ":" + x + ":" + ii.Position + ",");
                        }
                        if ((n + x) > 0 && thisIDS[ii.Index] == null)
                        {
                            thisIDS.Add(ii.Index, ii.Index);
                        }
                    }
                    // After each later token, slots lacking it are removed, leaving slots that
                    // hold every required token seen so far, at any distance.
                    if ((n + x) > 0)
                    {
                        if (thisIDS.Count > 0)
                        {
                            List<int> absent = new List<int>();
                            foreach (int gx in dict.Keys)
                            {
                                if (thisIDS[gx] == null)
                                {
                                    absent.Add(gx);
                                }
                            }
                            if (absent.Count > 0)
                            {
                                foreach (int igx in absent)
                                {
                                    dict.Remove(igx);
                                    iCount.Remove(igx);
                                }
                            }
                        }
                    }
                    x++;
                }
            }
            n++;
        }
        bool found = true;
        // Collects slots holding every token of an excluded group: the group's first token adds
        // slots, its later tokens narrow them.
        Hashtable hash_notin = new Hashtable();
        foreach (AnalyzerList item in terms)
        {
            if (item.Words.StartsWith("+"))
            {
                continue;
            }

            int x = 0;
            foreach (AnalyzerInfo v in item.Items)
            {
                string q = v.Words;
                // An excluded token absent from the index means no exclusion is applied at all,
                // including exclusions collected from earlier groups.
                if (hash[q] == null)
                {
                    hash_notin.Clear();
                    found = false;
                    break;
                }
                else
                {
                    TermInfo term = (TermInfo)hash[q];
                    if (term.IndexList.Count == 0)
                    {
                        hash_notin.Clear();
                        found = false;
                        break;
                    }
                    Hashtable thisIDS = new Hashtable();
                    foreach (IndexInfo ii in term.IndexList)
                    {
                        if (hash_notin[ii.Index] == null && x == 0)
                        {
                            hash_notin.Add(ii.Index, ii.Position);
                        }
                        if (x > 0 && thisIDS[ii.Index] == null)
                        {
                            thisIDS.Add(ii.Index, ii.Index);
                        }
                    }
                    if (x > 0)
                    {
                        List<int> absent = new List<int>();
                        foreach (int gx in hash_notin.Keys)
                        {
                            if (thisIDS[gx] == null)
                            {
                                absent.Add(gx);
                            }
                        }
                        if (absent.Count > 0)
                        {
                            foreach (int igx in absent)
                            {
                                hash_notin.Remove(igx);
                            }
                        }
                    }
                    x++;
                }
            }
            if (!found) break;
        }
        if (hash_notin.Count > 0)
        {
            if (found)
            {
                foreach (int i in hash_notin.Keys)
                {
                    dict.Remove(i);
                }
            }
        }
        if (dict.Count == 0)
        {
            list.Clear();
            return list;
        }
        UserInfo me = Users.Find(user);
        foreach (int k in dict.Keys)
        {
            ResultInfo ri = new ResultInfo();
            ri.Index = k;
            if (searchStyle == 1 && ri.Index % 1000 != 0) { continue; }
            if (searchStyle == 2 && ri.Index % 1000 == 0) { continue; }
            string postings = (string)dict[k];
            IndexedFileInfo ifi = (IndexedFileInfo)hash_file[ri.Index];
            if (ifi == null) { continue; }
            if (user > 0)
            {
                if (!XBlogs.CanRead(user, me.idDepartment, ifi.Style, ifi.User, ifi.Project, ifi.Department, ifi.Create))
                {
                    continue;
                }
            }
            //计算词频
            int count = (int)iCount[k];
            // Density penalty, floored at 0: query length 4, 5 postings and a 200-character text
            // give 10 - 10*4*5/200 = 9; it is subtracted, so more postings per character cost
            // less.
            double wf = 10d - 10d * words.Length * count / ifi.Length;
            if (wf < 0) { wf = 0; }
            //距离计算
            //第一个词出现的位置越靠前 得分越高。
            int pos = -1;
            // Phrase bonus from 15 to 30; pos receives an offset where a group's tokens were found
            // close together in order.
            double cal = TermEvalute(terms, postings, out pos);//词的距离加分
            double allpos = 0;
            if (pos >= 0)
            {
                ri.Position = pos;
                // Position bonus: 10 at offset 0, falling linearly to 0 at the text's end; offset
                // 50 in 200 characters gives 7.5.
                allpos = 10d - 10d * ri.Position / ifi.Length;
                if (allpos < 0) { allpos = 0; }
            }
            // Age penalty: the entry's age divided by the time since a fixed reference date, near
            // 0 for new entries and 1 for entries created on that date.
            DateTime date = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(2012, 1, 1));
            double kk = 1;
            TimeSpan x1 = DateTime.Now - ifi.Create;
            double x2 = kk * x1.TotalSeconds;
            TimeSpan y1 = DateTime.Now - date;
            double total = x2 / y1.TotalSeconds;
            double len = 0;//内容
            // Small bonus for longer texts: 0.1 above 256 characters, 0.2 above 2048.
            if (ifi.Length > 256) { len = 0.1; }
            if (ifi.Length > 2048) { len = 0.2; }
            // Example: 70 + 27.5 + 7.5 - 0.1 - 9 + 0 = 95.9.
            ri.Scalar = 70 + cal + allpos - total - wf + len;
            // Turns the slot back into the caller's id: 123002 becomes 200000123.
            ri.Index = 200000000 + (ri.Index - ri.Index % 1000) / 1000;
            ri.File = ifi.File;
            ri.Create = ifi.Create;
            list.Add(ri);
        }
        list.Sort(delegate(ResultInfo a, ResultInfo b)
        {
            return Comparer<double>.Default.Compare(b.Scalar, a.Scalar);
        });
        return list;
    }
    /// <summary>
    /// Rates how closely the tokens of each required group follow one another in one slot's posting
    /// string. An offset of a token (except the last) counts as a fit when a later token of the
    /// group has an offset after it within that token's Distance; the lowest fit count over all
    /// groups picks the score.
    /// </summary>
    static double TermEvalute(List<AnalyzerList> terms, string str, out int first)
    {
        first = -1;
        string[] lst = str.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        int fewestFits = 100000000;
        foreach (AnalyzerList items in terms)
        {
            if (items.Words.StartsWith("-")) { continue; }
            int itemCount = items.Items.Count;
            if (itemCount == 0) { continue; }
            List<OffsetInfo> powFit = new List<OffsetInfo>();
            for (int i = 0; i < itemCount; i++)
            {
                powFit.Add(new OffsetInfo());
            }
            foreach (string item in lst)
            {
                // Only the token index and offset fields are read; token indexes outside this
                // group's range are dropped.
                string[] part = item.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                if (part.Length >= 3)
                {
                    int itemInPhase = int.Parse(part[1]);
                    int offset = int.Parse(part[2]);
                    if (itemInPhase >= 0 && itemInPhase < itemCount)
                    {
                        powFit[itemInPhase].Items.Add(offset);
                    }
                }
            }
            // Example: quoted "中国" gives two tokens with Distance 2; in "大中国中国" the first sits at
            // 1 and 3, the second at 2 and 4. Offset 1 finds 2 and offset 3 finds 4, so FitCount
            // is 2, the score 27.5 and first 1.
            for (int i = 0; i < itemCount - 1; i++)
            {
                foreach (int offNow in powFit[i].Items)
                {
                    int has = 0;
                    int offNext = offNow;
                    for (int iNext = i + 1; iNext < itemCount; iNext++)
                    {
                        foreach (int offLast in powFit[iNext].Items)
                        {
                            offNext = offLast;
                            if (offNext > offNow && offNext <= offNow + items.Items[i].Distance)
                            {
                                has = 1;
                                break;
                            }
                        }
                        if (has > 0)
                        {
                            if (iNext == itemCount - 1 && powFit[i].First <= 0)
                            {
                                powFit[i].First = offNow;
                            }
                            break;
                        }
                    }
                    if (has > 0)
                    {
                        powFit[i].FitCount++;
                    }
                }
            }
            for (int i = 0; i < itemCount - 1; i++)
            {
                if (powFit[i].FitCount < fewestFits)
                {
                    fewestFits = powFit[i].FitCount;
                }
            }
            if (powFit[0].First >= 0)
            {
                first = powFit[0].First;
            }
        }
        // The score peaks at 30 for exactly three close matches and drops on either side. Zero
        // matches, or single-token groups that leave fewestFits at its start value, score 15.
        if (fewestFits == 1) { return 25; }
        if (fewestFits == 2) { return 27.5; }
        if (fewestFits == 3) { return 30; }
        if (fewestFits == 4) { return 27.5; }
        if (fewestFits == 5) { return 25; }
        return 15;
    }
}
#endregion
