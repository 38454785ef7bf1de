// 替身（stubs/OleDb）：把代码中的 T-SQL 改写成 SQLite 能执行的 SQL，并按 SQL Server 的类型还原结果值。
// 改写：TOP n → LIMIT n（TOP n PERCENT 去掉）、ISNULL → ifnull、DATEPART/DATEADD/DATEDIFF 的日期部分加引号、
// 字符串间的 + → ||、N'..' → '..'、建表时的 IDENTITY(起始,1)（起始大于 1 时记入 sqlite_sequence）、@@IDENTITY → last_insert_rowid()、(max) 与文字列的 COLLATE NOCASE、BACKUP DATABASE → VACUUM INTO；@名称 与 ? 参数换成按位置编号的 SQLite 参数。
// 另在 SQLite 中注册 LEN、STR、GETDATE、DATEADD、DATEDIFF、DATEPART。
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Globalization;
using System.Text;
using Mono.Data.Sqlite;

namespace Stubs
{
    /// <summary>
    /// T-SQL → SQLite 的改写与结果类型的还原
    /// </summary>
    internal static class TSql
    {
        #region 词法

        internal enum TokenKind { Space, Str, Ident, Quoted, Param, Num, Punct }

        internal class Token
        {
            public TokenKind Kind;
            public string Text;
            public Token(TokenKind kind, string text) { Kind = kind; Text = text; }
            public bool Is(string word) { return Kind == TokenKind.Ident && string.Equals(Text, word, StringComparison.OrdinalIgnoreCase); }
            public bool IsPunct(string p) { return Kind == TokenKind.Punct && Text == p; }
        }

        internal static List<Token> Tokenize(string sql)
        {
            List<Token> list = new List<Token>();
            int i = 0, n = sql.Length;
            while (i < n)
            {
                char c = sql[i];
                int s = i;
                if (char.IsWhiteSpace(c))
                {
                    while (i < n && char.IsWhiteSpace(sql[i])) i++;
                    list.Add(new Token(TokenKind.Space, sql.Substring(s, i - s)));
                }
                else if (c == '-' && i + 1 < n && sql[i + 1] == '-')
                {
                    while (i < n && sql[i] != '\n') i++;
                    list.Add(new Token(TokenKind.Space, " "));
                }
                else if (c == '/' && i + 1 < n && sql[i + 1] == '*')
                {
                    int e = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    i = e < 0 ? n : e + 2;
                    list.Add(new Token(TokenKind.Space, " "));
                }
                else if (c == '\'' || c == '"' || c == '[')
                {
                    char close = c == '[' ? ']' : c;
                    i++;
                    while (i < n)
                    {
                        if (sql[i] == close)
                        {
                            if (close != ']' && i + 1 < n && sql[i + 1] == close) { i += 2; continue; }
                            i++;
                            break;
                        }
                        i++;
                    }
                    list.Add(new Token(c == '\'' ? TokenKind.Str : TokenKind.Quoted, sql.Substring(s, i - s)));
                }
                else if (c == '@' && i + 1 < n && sql[i + 1] == '@')
                {
                    i += 2;
                    while (i < n && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_')) i++;
                    list.Add(new Token(TokenKind.Ident, sql.Substring(s, i - s)));
                }
                else if (c == '@' || c == '?')
                {
                    i++;
                    if (c == '@') while (i < n && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_')) i++;
                    list.Add(new Token(TokenKind.Param, sql.Substring(s, i - s)));
                }
                else if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(sql[i + 1])))
                {
                    while (i < n && (char.IsDigit(sql[i]) || sql[i] == '.')) i++;
                    list.Add(new Token(TokenKind.Num, sql.Substring(s, i - s)));
                }
                else if (char.IsLetter(c) || c == '_' || c == '#' || c > 127)
                {
                    while (i < n && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_' || sql[i] == '$' || sql[i] == '#' || sql[i] > 127)) i++;
                    list.Add(new Token(TokenKind.Ident, sql.Substring(s, i - s)));
                }
                else
                {
                    i++;
                    list.Add(new Token(TokenKind.Punct, c.ToString()));
                }
            }
            return list;
        }

        private static int Next(List<Token> t, int i)
        {
            for (i++; i < t.Count; i++) if (t[i].Kind != TokenKind.Space) return i;
            return -1;
        }

        private static int Prev(List<Token> t, int i)
        {
            for (i--; i >= 0; i--) if (t[i].Kind != TokenKind.Space) return i;
            return -1;
        }

        /// <summary>与 i 处左括号配对的右括号位置</summary>
        private static int Close(List<Token> t, int i)
        {
            int depth = 0;
            for (; i < t.Count; i++)
            {
                if (t[i].IsPunct("(")) depth++;
                else if (t[i].IsPunct(")") && --depth == 0) return i;
            }
            return t.Count;
        }

        /// <summary>与 i 处右括号配对的左括号位置</summary>
        private static int Open(List<Token> t, int i)
        {
            int depth = 0;
            for (; i >= 0; i--)
            {
                if (t[i].IsPunct(")")) depth++;
                else if (t[i].IsPunct("(") && --depth == 0) return i;
            }
            return -1;
        }

        internal static string Unquote(string name)
        {
            if (name.Length >= 2 && (name[0] == '[' || name[0] == '"')) return name.Substring(1, name.Length - 2);
            return name;
        }

        #endregion

        #region 改写

        /// <summary>
        /// BACKUP DATABASE 库名 TO DISK = 文件 [WITH …] → VACUUM INTO 文件（把整个库写成一个新的 SQLite 文件）
        /// </summary>
        private static void Backup(List<Token> t, int i)
        {
            int eq = i;
            while (eq < t.Count && !t[eq].IsPunct("=")) eq++;
            if (eq >= t.Count) return;
            for (int k = i; k <= eq; k++) t[k].Text = "";
            t[i].Text = "VACUUM INTO ";
            for (int k = eq + 1; k < t.Count; k++)
            {
                if (t[k].Is("with"))
                {
                    // Every WITH option is dropped, so INIT, FORMAT and the like have no effect.
                    // VACUUM INTO also fails when the target file already exists and is not empty,
                    // whereas SQL Server's default appends a new backup set to the existing file.
                    for (int m = k; m < t.Count; m++) t[m].Text = "";
                    break;
                }
            }
        }

        /// <summary>
        /// 把 T-SQL 改写为 SQLite 的 SQL。placeholders 依次收到每个参数位置的名称（? 为 null），
        /// 返回前由 bind 给出该位置对应的 SQLite 参数名。hints 收到结果列名 → 按表达式推断的类型。
        /// </summary>
        internal static string Translate(string sql, Schema schema, Func<List<string>, List<string>> bind, Func<int, bool> isTextParam, Dictionary<string, Type> hints)
        {
            List<Token> t = Tokenize(sql);

            // 参数位置
            List<string> names = new List<string>();
            List<int> at = new List<int>();
            for (int i = 0; i < t.Count; i++)
            {
                if (t[i].Kind == TokenKind.Param)
                {
                    names.Add(t[i].Text == "?" ? null : t[i].Text);
                    at.Add(i);
                }
            }
            List<string> sqliteNames = bind(names);
            Dictionary<int, int> paramIndex = new Dictionary<int, int>();
            for (int k = 0; k < at.Count; k++)
            {
                t[at[k]].Text = sqliteNames[k];
                paramIndex[at[k]] = k;
            }

            // @@IDENTITY becomes last_insert_rowid(), which gives the rowid of the connection's
            // last insert into any table and gives 0 when there has been none; SQL Server gives
            // NULL in that case and counts only inserts into tables with an identity column.
            for (int i = 0; i < t.Count; i++)
            {
                Token tok = t[i];
                int nx = Next(t, i);
                bool call = nx > 0 && t[nx].IsPunct("(");
                if (tok.Kind == TokenKind.Ident)
                {
                    string w = tok.Text.ToLowerInvariant();
                    if (w == "isnull" && call)
                    {
                        tok.Text = "ifnull";
                    }
                    else if (w == "backup" && Prev(t, i) < 0)
                    {
                        Backup(t, i);
                    }
                    else if ((w == "datepart" || w == "dateadd" || w == "datediff" || w == "datename") && call)
                    {
                        // DATENAME gets its date part quoted here like the others, but
                        // RegisterFunctions adds no DATENAME, so SQLite rejects the call, while
                        // SQL Server returns the part's name as text.
                        int part = Next(t, nx);
                        if (part > 0 && t[part].Kind == TokenKind.Ident) t[part] = new Token(TokenKind.Str, "'" + t[part].Text + "'");
                    }
                    else if ((w == "n") && i + 1 < t.Count && t[i + 1].Kind == TokenKind.Str)
                    {
                        tok.Kind = TokenKind.Space;
                        tok.Text = "";
                    }
                    else if (w == "identity" && call)
                    {
                        Identity(t, i, nx);
                    }
                    else if (w == "@@identity")
                    {
                        // 本连接最近一次插入的标识值
                        tok.Text = "last_insert_rowid()";
                    }
                    else if (w == "max" && nx > 0 && t[nx].IsPunct(")"))
                    {
                        // nvarchar(max) / varbinary(max)
                        int pv = Prev(t, i);
                        if (pv >= 0 && t[pv].IsPunct("("))
                        {
                            t[pv].Text = "";
                            tok.Text = "";
                            t[nx].Text = "";
                        }
                    }
                }
                else if (tok.IsPunct("+"))
                {
                    if (IsText(t, Prev(t, i), true, schema, paramIndex, isTextParam) || IsText(t, nx, false, schema, paramIndex, isTextParam))
                    {
                        tok.Text = "||";
                    }
                }
            }

            // 建表、加列时文字列如 SQL Server 默认（不分大小写）的排序规则比较：加 COLLATE NOCASE
            int first = Next(t, -1);
            for (int i = 0; first >= 0 && (t[first].Is("create") || t[first].Is("alter")) && i < t.Count; i++)
            {
                int pv = Prev(t, i), nx = Next(t, i);
                if (!TextTypes.Contains(t[i].Text) || pv < 0 || !(t[pv].Kind == TokenKind.Ident || t[pv].Kind == TokenKind.Quoted) || t[pv].Is("as")) continue;
                int end = nx > 0 && t[nx].IsPunct("(") ? Close(t, nx) : i;
                int after = Next(t, end);
                // SQLite's NOCASE folds only ASCII letters, so non-ASCII text such as accented or
                // Cyrillic letters still compares case-sensitively here. SQL Server's default
                // case-insensitive collations also fold those letters.
                if (after < 0 || !t[after].Is("collate")) t.Insert(end + 1, new Token(TokenKind.Space, " COLLATE NOCASE"));
            }

            // TOP 会插入 LIMIT，放在按位置记下的参数用完之后
            for (int i = 0; i < t.Count; i++)
            {
                if (t[i].Is("top"))
                {
                    int pv = Prev(t, i);
                    if (pv >= 0 && (t[pv].Is("select") || t[pv].Is("distinct") || t[pv].Is("all"))) Top(t, i);
                }
            }

            if (hints != null) CollectHints(t, schema, hints);

            StringBuilder sb = new StringBuilder();
            foreach (Token tok in t) sb.Append(tok.Text);
            return sb.ToString();
        }

        /// <summary>TOP n [PERCENT]：去掉，并在这一层查询末尾加 LIMIT n</summary>
        private static void Top(List<Token> t, int i)
        {
            int a = Next(t, i);
            if (a < 0) return;
            string n = null;
            int last = a;
            if (t[a].Kind == TokenKind.Num || t[a].Kind == TokenKind.Param)
            {
                n = t[a].Text;
            }
            else if (t[a].IsPunct("("))
            {
                last = Close(t, a);
                StringBuilder sb = new StringBuilder();
                for (int k = a + 1; k < last; k++) sb.Append(t[k].Text);
                n = sb.ToString();
            }
            else
            {
                return;
            }
            int p = Next(t, last);
            bool percent = p > 0 && t[p].Is("percent");
            if (percent) last = p;
            for (int k = i; k <= last; k++)
            {
                t[k].Kind = TokenKind.Space;
                t[k].Text = k == i ? " " : "";
            }
            // With PERCENT the TOP clause is removed and no LIMIT is added, so the query returns
            // every row; SQL Server returns only that percentage of the rows.
            if (percent) return;

            int depth = 0, end = t.Count;
            for (int k = last + 1; k < t.Count; k++)
            {
                if (t[k].IsPunct("(")) depth++;
                else if (t[k].IsPunct(")") && --depth < 0) { end = k; break; }
                else if (t[k].IsPunct(";") && depth == 0) { end = k; break; }
            }
            t.Insert(end, new Token(TokenKind.Space, " LIMIT " + n + " "));
        }

        /// <summary>int IDENTITY(1,1) [PRIMARY KEY] → integer primary key autoincrement；起始值大于 1 时建表后记入 sqlite_sequence</summary>
        private static void Identity(List<Token> t, int i, int open)
        {
            // Only the seed is read and the increment is dropped, so IDENTITY(1,5) still numbers
            // rows 1, 2, 3… through SQLite autoincrement; SQL Server steps by the given increment.
            int close = Close(t, open);
            int seed = Next(t, open), table = t.FindIndex(x => x.Is("table"));
            if (seed > 0 && t[seed].Kind == TokenKind.Num && long.Parse(t[seed].Text) > 1 && table >= 0)
            {
                int last = t.FindLastIndex(x => x.Kind != TokenKind.Space);
                t.Add(new Token(TokenKind.Space, (t[last].IsPunct(";") ? " " : "; ") + "insert into sqlite_sequence (name, seq) values ('" + t[Next(t, table)].Text + "', " + (long.Parse(t[seed].Text) - 1) + ");"));
            }
            int type = Prev(t, i);
            if (type >= 0 && t[type].Kind == TokenKind.Ident) t[type].Text = "integer";
            for (int k = i; k <= close && k < t.Count; k++)
            {
                t[k].Kind = TokenKind.Space;
                t[k].Text = k == i ? " primary key autoincrement" : "";
            }
            int depth = 0;
            for (int k = close + 1; k < t.Count; k++)
            {
                if (t[k].IsPunct("(")) depth++;
                else if (t[k].IsPunct(")") && --depth < 0) break;
                else if (t[k].IsPunct(",") && depth == 0) break;
                else if (t[k].Is("primary"))
                {
                    int key = Next(t, k);
                    t[k].Text = "";
                    if (key > 0 && t[key].Is("key")) t[key].Text = "";
                    break;
                }
            }
        }

        private static readonly HashSet<string> TextTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "char", "varchar", "nchar", "nvarchar", "text", "ntext"
        };

        private static readonly HashSet<string> TextFunctions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "ltrim", "rtrim", "trim", "str", "left", "right", "substring", "substr", "upper", "lower", "replace"
        };

        /// <summary>+ 左边（left=true）或右边的运算数是否为字符串</summary>
        private static bool IsText(List<Token> t, int i, bool left, Schema schema, Dictionary<int, int> paramIndex, Func<int, bool> isTextParam)
        {
            if (i < 0) return false;
            Token tok = t[i];
            if (tok.Kind == TokenKind.Str) return true;
            if (tok.Kind == TokenKind.Param) return paramIndex.ContainsKey(i) && isTextParam(paramIndex[i]);
            if (left && tok.IsPunct(")"))
            {
                int o = Open(t, i);
                int f = o > 0 ? Prev(t, o) : -1;
                if (f >= 0 && t[f].Kind == TokenKind.Ident)
                {
                    if (TextFunctions.Contains(t[f].Text)) return true;
                    if (t[f].Is("cast")) return CastType(t, o, i) == typeof(string);
                }
                return false;
            }
            if (tok.Kind == TokenKind.Ident || tok.Kind == TokenKind.Quoted)
            {
                if (!left)
                {
                    int nx = Next(t, i);
                    if (nx > 0 && t[nx].IsPunct("(")) return TextFunctions.Contains(tok.Text) || (tok.Is("cast") && CastType(t, nx, Close(t, nx)) == typeof(string));
                    if (nx > 0 && t[nx].IsPunct("."))
                    {
                        int col = Next(t, nx);
                        return col > 0 && schema != null && schema.ColumnType(Unquote(tok.Text), Unquote(t[col].Text)) == typeof(string);
                    }
                    return schema != null && schema.ColumnType(null, Unquote(tok.Text)) == typeof(string);
                }
                int dot = Prev(t, i);
                string qual = null;
                if (dot >= 0 && t[dot].IsPunct("."))
                {
                    int q = Prev(t, dot);
                    if (q >= 0) qual = Unquote(t[q].Text);
                }
                return schema != null && schema.ColumnType(qual, Unquote(tok.Text)) == typeof(string);
            }
            return false;
        }

        private static Type CastType(List<Token> t, int open, int close)
        {
            for (int k = open; k < close; k++)
            {
                if (t[k].Is("as"))
                {
                    int ty = Next(t, k);
                    return ty > 0 ? ClrType(t[ty].Text) : null;
                }
            }
            return null;
        }

        #endregion

        #region 结果列的类型

        /// <summary>SQL Server 的类型名对应的 CLR 类型</summary>
        internal static Type ClrType(string decl)
        {
            if (string.IsNullOrEmpty(decl)) return null;
            string d = decl.Trim().ToLowerInvariant();
            int p = d.IndexOf('(');
            if (p >= 0) d = d.Substring(0, p).Trim();
            switch (d)
            {
                case "int": case "integer": return typeof(int);
                case "bigint": return typeof(long);
                case "smallint": return typeof(short);
                case "tinyint": return typeof(byte);
                case "bit": case "boolean": return typeof(bool);
                case "money": case "smallmoney": case "decimal": case "numeric": return typeof(decimal);
                // The length in parentheses is stripped first, so float(24) maps to double here,
                // while SQL Server stores float(1) to float(24) as real, which becomes a CLR
                // float.
                case "float": case "double": return typeof(double);
                case "real": return typeof(float);
                case "datetime": case "smalldatetime": case "date": case "datetime2": return typeof(DateTime);
                case "image": case "varbinary": case "binary": case "timestamp": case "blob": return typeof(byte[]);
                case "uniqueidentifier": return typeof(Guid);
                case "char": case "varchar": case "nchar": case "nvarchar": case "text": case "ntext": case "clob": return typeof(string);
                default: return null;
            }
        }

        private static readonly HashSet<string> Keywords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "end", "null", "distinct", "all", "else", "then", "when", "case", "and", "or", "not", "is", "in", "like", "between", "desc", "asc"
        };

        /// <summary>
        /// 为各 select 列表中的表达式列推断 SQL Server 给出的类型，键为结果列名（别名或表达式原文）
        /// </summary>
        private static void CollectHints(List<Token> t, Schema schema, Dictionary<string, Type> hints)
        {
            for (int i = 0; i < t.Count; i++)
            {
                if (!t[i].Is("select")) continue;
                int depth = 0, start = i + 1;
                for (int k = i + 1; k <= t.Count; k++)
                {
                    bool stop = k == t.Count || (depth == 0 && (t[k].Is("from") || t[k].Is("union") || t[k].IsPunct(";") || t[k].IsPunct(")")));
                    if (stop || (depth == 0 && t[k].IsPunct(",")))
                    {
                        Item(t, start, k, schema, hints);
                        start = k + 1;
                        if (stop) break;
                        continue;
                    }
                    if (t[k].IsPunct("(")) depth++;
                    else if (t[k].IsPunct(")")) depth--;
                }
            }
        }

        private static void Item(List<Token> t, int start, int end, Schema schema, Dictionary<string, Type> hints)
        {
            List<int> idx = new List<int>();
            for (int k = start; k < end; k++) if (t[k].Kind != TokenKind.Space && t[k].Text.Length > 0) idx.Add(k);
            while (idx.Count > 0 && (t[idx[0]].Is("distinct") || t[idx[0]].Is("all"))) idx.RemoveAt(0);
            if (idx.Count < 2) return;
            string alias = null;
            int exprEnd = idx.Count;
            Token last = t[idx[idx.Count - 1]];
            Token before = t[idx[idx.Count - 2]];
            if ((last.Kind == TokenKind.Ident || last.Kind == TokenKind.Quoted || last.Kind == TokenKind.Str) && !Keywords.Contains(last.Text))
            {
                if (before.Is("as"))
                {
                    alias = last.Text;
                    exprEnd = idx.Count - 2;
                }
                else if (before.Kind == TokenKind.Ident && !Keywords.Contains(before.Text) || before.IsPunct(")") || before.Kind == TokenKind.Quoted)
                {
                    alias = last.Text;
                    exprEnd = idx.Count - 1;
                }
            }
            if (exprEnd < 1) return;
            List<Token> expr = new List<Token>();
            for (int k = idx[0]; k <= idx[exprEnd - 1]; k++) expr.Add(t[k]);
            if (alias == null)
            {
                // 不带别名的 a.b 即列本身
                bool plain = true;
                foreach (Token x in expr) if (x.Kind != TokenKind.Space && !(x.Kind == TokenKind.Ident || x.Kind == TokenKind.Quoted || x.IsPunct("."))) plain = false;
                if (plain) return;
            }
            Type hint = Infer(expr, schema);
            if (hint == null) return;
            StringBuilder sb = new StringBuilder();
            foreach (Token x in expr) sb.Append(x.Text);
            string key = alias != null ? Unquote(alias.Trim('\'')) : sb.ToString().Trim();
            if (!hints.ContainsKey(key.ToLowerInvariant())) hints[key.ToLowerInvariant()] = hint;
        }

        /// <summary>表达式的类型：先看最外层函数，再看引用的列</summary>
        internal static Type Infer(List<Token> e, Schema schema)
        {
            int f = Next(e, -1);
            if (f < 0) return null;
            int nx = Next(e, f);
            if (e[f].Kind == TokenKind.Ident && nx > 0 && e[nx].IsPunct("("))
            {
                switch (e[f].Text.ToLowerInvariant())
                {
                    case "count": case "len": case "datediff": case "datepart": case "row_number": case "rank": case "charindex": case "length":
                        return typeof(int);
                    case "getdate": case "dateadd":
                        return typeof(DateTime);
                    case "str": case "ltrim": case "rtrim": case "left": case "right": case "substring": case "upper": case "lower": case "replace":
                        return typeof(string);
                    case "cast":
                        Type ct = CastType(e, nx, Close(e, nx));
                        if (ct != null) return ct;
                        break;
                }
            }
            if (schema == null) return null;
            bool dec = false, date = false, dbl = false, big = false, i32 = false;
            for (int k = 0; k < e.Count; k++)
            {
                if (e[k].Kind != TokenKind.Ident && e[k].Kind != TokenKind.Quoted) continue;
                int n2 = Next(e, k);
                if (n2 > 0 && (e[n2].IsPunct("(") || e[n2].IsPunct("."))) continue;
                string qual = null;
                int dot = Prev(e, k);
                if (dot >= 0 && e[dot].IsPunct("."))
                {
                    int q = Prev(e, dot);
                    if (q >= 0) qual = Unquote(e[q].Text);
                }
                Type ty = schema.ColumnType(qual, Unquote(e[k].Text));
                if (ty == typeof(decimal)) dec = true;
                else if (ty == typeof(DateTime)) date = true;
                else if (ty == typeof(double) || ty == typeof(float)) dbl = true;
                else if (ty == typeof(long)) big = true;
                else if (ty == typeof(int) || ty == typeof(short) || ty == typeof(byte)) i32 = true;
            }
            if (dec) return typeof(decimal);
            if (date) return typeof(DateTime);
            if (dbl) return typeof(double);
            if (big) return typeof(long);
            if (i32) return typeof(int);
            return null;
        }

        /// <summary>
        /// 把 SQLite 给出的值换成 SQL Server 会给出的类型：declared 为列的声明类型，hint 为表达式推断的类型
        /// </summary>
        internal static object Convert(object v, Type declared, Type hint)
        {
            if (v == null || v is DBNull) return DBNull.Value;
            try
            {
                if (declared != null)
                {
                    if (v.GetType() == declared) return v;
                    if (declared == typeof(DateTime)) return ToDate(v);
                    if (declared == typeof(byte[])) return v is string ? Encoding.UTF8.GetBytes((string)v) : v;
                    if (declared == typeof(Guid)) return new Guid(v.ToString());
                    return System.Convert.ChangeType(v, declared, CultureInfo.InvariantCulture);
                }
                if (v is long)
                {
                    long l = (long)v;
                    if (hint == null || hint == typeof(int) || hint == typeof(string) || hint == typeof(DateTime))
                    {
                        return l >= int.MinValue && l <= int.MaxValue ? (object)(int)l : l;
                    }
                    return System.Convert.ChangeType(v, hint, CultureInfo.InvariantCulture);
                }
                if (v is double)
                {
                    return hint == typeof(double) ? v : (object)System.Convert.ToDecimal(v, CultureInfo.InvariantCulture);
                }
                if (v is string && hint == typeof(DateTime))
                {
                    DateTime d;
                    if (DateTime.TryParse((string)v, CultureInfo.InvariantCulture, DateTimeStyles.None, out d)) return d;
                }
            }
            catch (FormatException)
            {
            }
            catch (InvalidCastException)
            {
            }
            catch (OverflowException)
            {
            }
            return v;
        }

        internal static DateTime ToDate(object v)
        {
            if (v is DateTime) return (DateTime)v;
            if (v is string) return DateTime.Parse((string)v, CultureInfo.InvariantCulture);
            return System.Convert.ToDateTime(v, CultureInfo.InvariantCulture);
        }

        /// <summary>日期在 SQLite 中的存法（可按文字比较先后）</summary>
        internal static string FormatDate(DateTime d)
        {
            return d.ToString(d.Millisecond == 0 ? "yyyy-MM-dd HH:mm:ss" : "yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
        }

        #endregion

        #region 库结构

        /// <summary>
        /// 一个数据库文件的表与列的声明类型（按 schema_version 缓存）
        /// </summary>
        internal class Schema
        {
            private static readonly Dictionary<string, Schema> cache = new Dictionary<string, Schema>();
            private long version;
            private readonly Dictionary<string, Dictionary<string, Type>> tables = new Dictionary<string, Dictionary<string, Type>>(StringComparer.OrdinalIgnoreCase);

            internal static Schema Get(SqliteConnection conn, string key)
            {
                long v;
                using (SqliteCommand c = new SqliteCommand("PRAGMA schema_version", conn))
                {
                    v = System.Convert.ToInt64(c.ExecuteScalar());
                }
                lock (cache)
                {
                    Schema s;
                    if (key != null && cache.TryGetValue(key, out s) && s.version == v) return s;
                    s = new Schema();
                    s.version = v;
                    List<string> names = new List<string>();
                    using (SqliteCommand c = new SqliteCommand("select name from sqlite_master where type in ('table','view')", conn))
                    using (SqliteDataReader r = c.ExecuteReader())
                    {
                        while (r.Read()) names.Add(r.GetString(0));
                    }
                    foreach (string name in names)
                    {
                        Dictionary<string, Type> cols = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
                        using (SqliteCommand c = new SqliteCommand("PRAGMA table_info(\"" + name.Replace("\"", "\"\"") + "\")", conn))
                        using (SqliteDataReader r = c.ExecuteReader())
                        {
                            while (r.Read()) cols[r.GetString(1)] = ClrType(r.IsDBNull(2) ? null : r.GetString(2));
                        }
                        s.tables[name] = cols;
                    }
                    if (key != null) cache[key] = s;
                    return s;
                }
            }

            /// <summary>列的类型：qualifier 为表名时只看该表，否则取各表中同名列的类型</summary>
            internal Type ColumnType(string qualifier, string column)
            {
                Dictionary<string, Type> cols;
                Type t;
                if (qualifier != null && tables.TryGetValue(qualifier, out cols))
                {
                    return cols.TryGetValue(column, out t) ? t : null;
                }
                foreach (Dictionary<string, Type> c in tables.Values)
                {
                    if (c.TryGetValue(column, out t) && t != null) return t;
                }
                return null;
            }
        }

        #endregion

        #region SQLite 中的 T-SQL 函数

        private static bool registered;
        private static readonly object registerLock = new object();

        /// <summary>注册 T-SQL 函数（之后打开的连接都带上）</summary>
        internal static void RegisterFunctions()
        {
            lock (registerLock)
            {
                if (registered) return;
                registered = true;
            }
            SqliteFunction.RegisterFunction(typeof(LenFunction));
            SqliteFunction.RegisterFunction(typeof(StrFunction));
            SqliteFunction.RegisterFunction(typeof(GetDateFunction));
            SqliteFunction.RegisterFunction(typeof(DateAddFunction));
            SqliteFunction.RegisterFunction(typeof(DateDiffFunction));
            SqliteFunction.RegisterFunction(typeof(DatePartFunction));
        }

        private static string Part(object p)
        {
            switch (System.Convert.ToString(p, CultureInfo.InvariantCulture).ToLowerInvariant())
            {
                case "yy": case "yyyy": case "year": return "year";
                case "qq": case "q": case "quarter": return "quarter";
                case "mm": case "m": case "month": return "month";
                case "dy": case "y": case "dayofyear": return "dayofyear";
                case "dd": case "d": case "day": return "day";
                case "wk": case "ww": case "week": return "week";
                case "dw": case "w": case "weekday": return "weekday";
                case "hh": case "hour": return "hour";
                case "mi": case "n": case "minute": return "minute";
                case "ss": case "s": case "second": return "second";
                case "ms": case "millisecond": return "millisecond";
                // SQL Server also accepts microsecond, nanosecond, iso_week and tzoffset (mcs, ns,
                // isowk, tz); here they throw ArgumentException, and SQLite reports that as an
                // error from the statement.
                default: throw new ArgumentException("不支持的日期部分：" + p);
            }
        }

        [SqliteFunction(Name = "LEN", Arguments = 1, FuncType = FunctionType.Scalar)]
        internal class LenFunction : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                if (args[0] == null || args[0] is DBNull) return DBNull.Value;
                return (long)System.Convert.ToString(args[0], CultureInfo.InvariantCulture).TrimEnd(' ').Length;
            }
        }

        [SqliteFunction(Name = "STR", Arguments = -1, FuncType = FunctionType.Scalar)]
        internal class StrFunction : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                if (args.Length == 0 || args[0] == null || args[0] is DBNull) return DBNull.Value;
                int len = args.Length > 1 ? System.Convert.ToInt32(args[1]) : 10;
                int dec = args.Length > 2 ? System.Convert.ToInt32(args[2]) : 0;
                decimal v = Math.Round(System.Convert.ToDecimal(args[0], CultureInfo.InvariantCulture), dec, MidpointRounding.AwayFromZero);
                string s = v.ToString("F" + dec, CultureInfo.InvariantCulture);
                return s.Length > len ? new string('*', len) : s.PadLeft(len);
            }
        }

        [SqliteFunction(Name = "GETDATE", Arguments = 0, FuncType = FunctionType.Scalar)]
        internal class GetDateFunction : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                // The result is text in FormatDate's layout, not a datetime value as in SQL
                // Server. A caller sees a DateTime only when Convert gets a DateTime hint or a
                // declared DateTime column.
                return FormatDate(DateTime.Now);
            }
        }

        [SqliteFunction(Name = "DATEADD", Arguments = 3, FuncType = FunctionType.Scalar)]
        internal class DateAddFunction : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                if (args[1] is DBNull || args[2] is DBNull) return DBNull.Value;
                DateTime d = ToDate(args[2]);
                int n = System.Convert.ToInt32(args[1], CultureInfo.InvariantCulture);
                switch (Part(args[0]))
                {
                    case "year": d = d.AddYears(n); break;
                    case "quarter": d = d.AddMonths(3 * n); break;
                    case "month": d = d.AddMonths(n); break;
                    case "week": d = d.AddDays(7 * n); break;
                    case "hour": d = d.AddHours(n); break;
                    case "minute": d = d.AddMinutes(n); break;
                    case "second": d = d.AddSeconds(n); break;
                    case "millisecond": d = d.AddMilliseconds(n); break;
                    default: d = d.AddDays(n); break;
                }
                // Returns text, as GETDATE does, so comparisons rely on the fixed yyyy-MM-dd
                // HH:mm:ss layout sorting correctly as strings; SQL Server returns a datetime.
                return FormatDate(d);
            }
        }

        [SqliteFunction(Name = "DATEDIFF", Arguments = 3, FuncType = FunctionType.Scalar)]
        internal class DateDiffFunction : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                if (args[1] is DBNull || args[2] is DBNull) return DBNull.Value;
                DateTime a = ToDate(args[1]), b = ToDate(args[2]);
                // 与 SQL Server 相同：数两日期之间跨过的边界个数
                switch (Part(args[0]))
                {
                    case "year": return (long)(b.Year - a.Year);
                    case "quarter": return (long)((b.Year - a.Year) * 4 + (b.Month - 1) / 3 - (a.Month - 1) / 3);
                    case "month": return (long)((b.Year - a.Year) * 12 + b.Month - a.Month);
                    case "week": return (long)((b.Date.AddDays(-(int)b.DayOfWeek) - a.Date.AddDays(-(int)a.DayOfWeek)).Days / 7);
                    case "hour": return (long)(Trunc(b, TimeSpan.TicksPerHour) - Trunc(a, TimeSpan.TicksPerHour)).TotalHours;
                    case "minute": return (long)(Trunc(b, TimeSpan.TicksPerMinute) - Trunc(a, TimeSpan.TicksPerMinute)).TotalMinutes;
                    case "second": return (long)(Trunc(b, TimeSpan.TicksPerSecond) - Trunc(a, TimeSpan.TicksPerSecond)).TotalSeconds;
                    case "millisecond": return (long)(b - a).TotalMilliseconds;
                    default: return (long)(b.Date - a.Date).Days;
                }
            }

            private static DateTime Trunc(DateTime d, long ticks)
            {
                return new DateTime(d.Ticks - d.Ticks % ticks);
            }
        }

        [SqliteFunction(Name = "DATEPART", Arguments = 2, FuncType = FunctionType.Scalar)]
        internal class DatePartFunction : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                if (args[1] is DBNull) return DBNull.Value;
                DateTime d = ToDate(args[1]);
                switch (Part(args[0]))
                {
                    case "year": return (long)d.Year;
                    case "quarter": return (long)((d.Month - 1) / 3 + 1);
                    case "month": return (long)d.Month;
                    case "dayofyear": return (long)d.DayOfYear;
                    case "week": return (long)((d.DayOfYear + (int)new DateTime(d.Year, 1, 1).DayOfWeek - 1) / 7 + 1);
                    // Sunday is always 1 here. In SQL Server the weekday number depends on SET
                    // DATEFIRST, and only its default of 7 (Sunday first) gives this result. The
                    // week formula above also assumes a Sunday start.
                    case "weekday": return (long)d.DayOfWeek + 1;
                    case "hour": return (long)d.Hour;
                    case "minute": return (long)d.Minute;
                    case "second": return (long)d.Second;
                    case "millisecond": return (long)d.Millisecond;
                    default: return (long)d.Day;
                }
            }
        }

        #endregion
    }
}
