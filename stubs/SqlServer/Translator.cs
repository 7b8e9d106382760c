// Part of the SQL Server stand-in (see Program.cs): turns a T-SQL batch into MariaDB statements.
// It knows the T-SQL that MideRa sends and no more.
using System;
using System.Collections.Generic;
using System.Linq;

// One statement to run: Kind 0 runs it and sends its row count, 1 sends its rows, 2 runs it
// and sends nothing (SELECT @v = ...), 3 is IF: Sql is the condition, Then runs when it holds.
class Stmt
{
    public string Sql;
    public int Kind;
    public List<Stmt> Then;
}

class Translator
{
    static readonly HashSet<string> Keywords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
    {
        "FROM", "INTO", "WHERE", "GROUP", "ORDER", "SELECT", "INSERT", "UPDATE", "DELETE", "IF", "BEGIN", "END", "DECLARE",
        "WITH", "ALTER", "CREATE", "USE", "ON", "JOIN", "INNER", "AND", "OR", "NOT", "AS", "THEN", "WHEN", "BY", "DESC", "LIKE",
        "COLLATE", "VALUES"
    };
    static readonly HashSet<string> TextFunctions = new HashSet<string> { "LEFT", "RIGHT", "REPLACE", "UPPER", "LOWER" };

    // declared variables: true where the type is text, so that + joins it
    readonly Dictionary<string, bool> mVariables = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
    List<string> mTokens;
    int mPos;

    public List<Stmt> Translate(string lSql)
    {
        mTokens = Tokenize(lSql);
        mPos = 0;
        List<Stmt> lStmts = new List<Stmt>();
        while (mPos < mTokens.Count)
            if (!Accept(";"))
                lStmts.AddRange(Statement());
        return lStmts;
    }

    static List<string> Tokenize(string s)
    {
        List<string> lTokens = new List<string>();
        int i = 0;
        while (i < s.Length)
        {
            char c = s[i];
            char n = i + 1 < s.Length ? s[i + 1] : '\0';
            int j = i + 1;
            if (char.IsWhiteSpace(c))
            {
                i++;
                continue;
            }
            if (c == '-' && n == '-')
            {
                while (i < s.Length && s[i] != '\n') i++;
                continue;
            }
            if (c == '[')
            {
                while (j < s.Length && (s[j] != ']' || (j + 1 < s.Length && s[j + 1] == ']' && j++ >= 0))) j++;
                j++;
            }
            else if (c == '\'')
            {
                while (j < s.Length && (s[j] != '\'' || (j + 1 < s.Length && s[j + 1] == '\'' && j++ >= 0))) j++;
                j++;
            }
            else if (char.IsLetterOrDigit(c) || c == '_' || c == '@')
            {
                while (j < s.Length && (char.IsLetterOrDigit(s[j]) || s[j] == '_' || (char.IsDigit(c) && s[j] == '.'))) j++;
            }
            else if (c == '<' && n == '>')
                j++;
            j = Math.Min(j, s.Length);
            lTokens.Add(s.Substring(i, j - i));
            i = j;
        }
        return lTokens;
    }

    string Peek(int k = 0)
    {
        return mPos + k < mTokens.Count ? mTokens[mPos + k] : "";
    }

    bool Is(string lWord, int k = 0)
    {
        return string.Equals(Peek(k), lWord, StringComparison.OrdinalIgnoreCase);
    }

    bool Accept(string lWord)
    {
        if (!Is(lWord))
            return false;
        mPos++;
        return true;
    }

    string Next()
    {
        if (mPos >= mTokens.Count)
            throw new Exception("Incorrect syntax near the end of the batch.");
        return mTokens[mPos++];
    }

    void Expect(string lWord)
    {
        if (!Accept(lWord))
            throw new Exception("Incorrect syntax near '" + Peek() + "', expected '" + lWord + "'.");
    }

    static string Quote(string lToken)
    {
        if (lToken.StartsWith("["))
            lToken = lToken.Substring(1, lToken.Length - 2).Replace("]]", "]");
        return "`" + lToken.Replace("`", "``") + "`";
    }

    static string Bare(string lToken)
    {
        return lToken.TrimStart('[').TrimEnd(']');
    }

    bool IsAlias()
    {
        string lToken = Peek();
        return lToken != "" && (lToken[0] == '[' || char.IsLetter(lToken[0]) || lToken[0] == '_') && !Keywords.Contains(lToken);
    }

    string Alias()
    {
        return Accept("AS") || IsAlias() ? " AS " + Quote(Next()) : "";
    }

    List<Stmt> One(string lSql, int lKind)
    {
        return new List<Stmt> { new Stmt { Sql = lSql, Kind = lKind } };
    }

    List<Stmt> Statement()
    {
        string lWord = Next().ToUpperInvariant();
        // Only these statement kinds are translated, and any other statement SQL Server would run,
        // such as DROP or EXEC, reaches the syntax error below.
        switch (lWord)
        {
            case "BEGIN":
                List<Stmt> lBlock = new List<Stmt>();
                while (!Accept("END"))
                    if (!Accept(";"))
                        lBlock.AddRange(Statement());
                return lBlock;
            case "IF":
                return new List<Stmt> { new Stmt { Kind = 3, Sql = "SELECT " + Or().Sql, Then = Statement() } };
            // Each variable is set to NULL, whereas SQL Server also accepts DECLARE @v type =
            // value, where this stub stops before the = and then fails with a syntax error on it.
            case "DECLARE":
                List<Stmt> lSets = new List<Stmt>();
                do
                {
                    string lName = Next();
                    mVariables[lName] = DataType(false).IsText;
                    lSets.AddRange(One("SET " + lName + " = NULL", 0));
                }
                while (Accept(","));
                return lSets;
            case "USE":
                return One("USE " + Quote(Next()), 0);
            case "CREATE":
                if (Accept("DATABASE"))
                    return One("CREATE DATABASE " + Quote(Next()), 0);
                Expect("TABLE");
                string lCreate = "CREATE TABLE " + TableName();
                Expect("(");
                lCreate += " (" + List(ColumnDefinition) + ")";
                Expect(")");
                return One(lCreate, 0);
            case "ALTER":
                Expect("TABLE");
                string lAlter = "ALTER TABLE " + TableName();
                Expect("ADD");
                return One(lAlter + " ADD COLUMN (" + List(ColumnDefinition) + ")", 0);
            case "INSERT":
                Accept("INTO");
                string lInsert = "INSERT INTO " + TableName();
                if (Accept("("))
                {
                    lInsert += " (" + List(() => Quote(Next())) + ")";
                    Expect(")");
                }
                if (Accept("VALUES"))
                    return One(lInsert + " VALUES " + List(() => { Expect("("); string lRow = "(" + List(() => Or().Sql) + ")"; Expect(")"); return lRow; }), 0);
                return One(lInsert + " " + Select(out _, out _), 0);
            case "DELETE":
                Accept("FROM");
                return One("DELETE FROM " + TableName() + (Accept("WHERE") ? " WHERE " + Or().Sql : ""), 0);
            case "UPDATE":
                string lTarget = TableName();
                Expect("SET");
                string lAssign = List(() => { string lColumn = Primary().Sql; Expect("="); return lColumn + " = " + Or().Sql; });
                if (Accept("FROM"))
                    lTarget = From();
                return One("UPDATE " + lTarget + " SET " + lAssign + (Accept("WHERE") ? " WHERE " + Or().Sql : ""), 0);
            case "WITH":
                string lWith = "WITH " + List(() => { string lName = Quote(Next()); Expect("AS"); Expect("("); string lCte = lName + " AS (" + Select(out _, out _) + ")"; Expect(")"); return lCte; });
                return SelectStatement(lWith + " ");
            case "SELECT":
                mPos--;
                return SelectStatement("");
        }
        throw new Exception("Incorrect syntax near '" + lWord + "'.");
    }

    List<Stmt> SelectStatement(string lPrefix)
    {
        string lInto;
        bool lAssign;
        string lSelect = lPrefix + Select(out lInto, out lAssign);
        if (lInto != null)
            return One("CREATE TABLE " + lInto + " AS " + lSelect, 0);
        return One(lSelect, lAssign ? 2 : 1);
    }

    string List(Func<string> lItem)
    {
        List<string> lItems = new List<string> { lItem() };
        while (Accept(","))
            lItems.Add(lItem());
        return string.Join(", ", lItems);
    }

    string ColumnDefinition()
    {
        string lDefinition = Quote(Next()) + " " + DataType(false).Sql;
        while (Is("NOT") || Is("NULL") || Is("PRIMARY") || Is("KEY"))
            lDefinition += " " + Next().ToUpperInvariant();
        return lDefinition;
    }

    // a T-SQL type as a MariaDB column type, or as a CAST target
    (string Sql, bool IsText) DataType(bool lCast)
    {
        string lName = Bare(Next()).ToUpperInvariant();
        List<string> lArgs = new List<string>();
        if (Accept("("))
        {
            lArgs.Add(Next());
            while (Accept(","))
                lArgs.Add(Next());
            Expect(")");
        }
        // without a length, SQL Server's CONVERT takes varchar(30)
        string lLength = lArgs.Count > 0 ? lArgs[0] : "30";
        // Only INT, DECIMAL, VARCHAR and NVARCHAR are known, so types SQL Server accepts, such as
        // DATETIME or BIT, throw below.
        switch (lName)
        {
            case "INT":
                return (lCast ? "SIGNED" : lName, false);
            case "DECIMAL":
                return ("DECIMAL(" + (lArgs.Count > 0 ? string.Join(",", lArgs) : "18,0") + ")", false);
            case "VARCHAR": case "NVARCHAR":
                if (lLength.ToUpperInvariant() == "MAX")
                    return (lCast ? "CHAR" : "LONGTEXT", true);
                return ((lCast ? "CHAR(" : "VARCHAR(") + lLength + ")", true);
        }
        throw new Exception("Column, parameter, or variable: cannot find data type " + lName + ".");
    }

    // [Db].dbo.Table, dbo.Table or Table; Db.sys.objects and Db.INFORMATION_SCHEMA.COLUMNS as MariaDB's catalogue
    string TableName()
    {
        List<string> lParts = new List<string> { Next() };
        while (Accept("."))
            lParts.Add(Next());
        string lTable = Bare(lParts[lParts.Count - 1]);
        string lSchema = lParts.Count > 1 ? Bare(lParts[lParts.Count - 2]).ToUpperInvariant() : "";
        string lDb = lParts.Count > 2 ? "'" + Bare(lParts[0]) + "'" : "DATABASE()";
        if (lSchema == "SYS" && lTable.ToUpperInvariant() == "OBJECTS")
            return "(SELECT TABLE_NAME AS Name, 'USER_TABLE' AS type_desc FROM information_schema.TABLES WHERE TABLE_TYPE = 'BASE TABLE' AND TABLE_SCHEMA = " + lDb + ")";
        if (lSchema == "INFORMATION_SCHEMA" && lTable.ToUpperInvariant() == "COLUMNS")
            return "(SELECT TABLE_NAME, COLUMN_NAME FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = " + lDb + ")";
        return (lParts.Count > 2 ? Quote(lParts[0]) + "." : "") + Quote(lParts[lParts.Count - 1]);
    }

    string Select(out string lInto, out bool lAssign)
    {
        Expect("SELECT");
        string lSql = "SELECT " + (Accept("DISTINCT") ? "DISTINCT " : "");
        string lTop = null;
        if (Accept("TOP"))
        {
            bool lParen = Accept("(");
            lTop = Next();
            if (lParen)
                Expect(")");
        }
        bool lAssigns = false;
        lSql += List(() =>
        {
            if (Peek().StartsWith("@") && Is("=", 1))
            {
                lAssigns = true;
                string lVariable = Next();
                Next();
                return lVariable + " := " + Or().Sql;
            }
            return Or().Sql + Alias();
        });
        lAssign = lAssigns;
        lInto = Accept("INTO") ? TableName() : null;
        if (Accept("FROM"))
            lSql += " FROM " + From();
        if (Accept("WHERE"))
            lSql += " WHERE " + Or().Sql;
        foreach (string lClause in new[] { "GROUP", "ORDER" })
            if (Accept(lClause))
            {
                Expect("BY");
                lSql += " " + lClause + " BY " + List(() => Or().Sql + (Accept("DESC") ? " DESC" : ""));
            }
        return lSql + (lTop != null ? " LIMIT " + lTop : "");
    }

    string From()
    {
        string lFrom = Source();
        // Only INNER JOIN and bare JOIN are read as joins here, whereas SQL Server also has outer
        // and cross joins.
        while (Is("INNER") || Is("JOIN"))
        {
            Accept("INNER");
            Expect("JOIN");
            lFrom += " INNER JOIN " + Source();
            Expect("ON");
            lFrom += " ON " + Or().Sql;
        }
        return lFrom;
    }

    string Source()
    {
        string lSource;
        if (Is("STRING_SPLIT") && Is("(", 1))
        {
            mPos += 2;
            string lList = Or().Sql;
            Expect(",");
            string lSeparator = Or().Sql;
            Expect(")");
            lSource = "JSON_TABLE(CONCAT('[\"', REPLACE(" + lList + ", " + lSeparator + ", '\",\"'), '\"]'), '$[*]' COLUMNS(`value` VARCHAR(4000) PATH '$'))";
        }
        else
            lSource = TableName();
        string lAlias = Alias();
        return lSource + (lAlias == "" && !lSource.StartsWith("`") ? " AS `t_" + mPos + "`" : lAlias);
    }

    // expressions: each comes back with whether it is text, for + to join text and add numbers
    (string Sql, bool IsText) Or()
    {
        var a = And();
        while (Accept("OR"))
            a = (a.Sql + " OR " + And().Sql, false);
        return a;
    }

    (string Sql, bool IsText) And()
    {
        var a = Not();
        while (Accept("AND"))
            a = (a.Sql + " AND " + Not().Sql, false);
        return a;
    }

    (string Sql, bool IsText) Not()
    {
        if (Accept("NOT"))
            return ("NOT " + Not().Sql, false);
        return Comparison();
    }

    (string Sql, bool IsText) Comparison()
    {
        var a = Additive();
        while (true)
        {
            string lOp = Peek();
            // Only =, <>, < and > are compared here, whereas SQL Server's >=, <= and != reach this
            // point as two separate tokens and are not read as one operator.
            if (lOp == "=" || lOp == "<>" || lOp == "<" || lOp == ">")
            {
                mPos++;
                a = (a.Sql + " " + lOp + " " + Additive().Sql, false);
                continue;
            }
            if (!Accept("LIKE"))
                return a;
            a = (a.Sql + " LIKE " + Additive().Sql, false);
        }
    }

    (string Sql, bool IsText) Additive()
    {
        var a = Multiplicative();
        while (Is("+") || Is("-"))
        {
            string lOp = Next();
            var b = Multiplicative();
            a = lOp == "+" && (a.IsText || b.IsText) ? ("CONCAT(" + a.Sql + ", " + b.Sql + ")", true) : (a.Sql + " " + lOp + " " + b.Sql, false);
        }
        return a;
    }

    (string Sql, bool IsText) Multiplicative()
    {
        var a = Collate();
        while (Is("*") || Is("/"))
        {
            string lOp = Next();
            a = (a.Sql + " " + lOp + " " + Collate().Sql, false);
        }
        return a;
    }

    // COLLATE is dropped: MariaDB compares text without case, as SQL Server's default collation does
    (string Sql, bool IsText) Collate()
    {
        var a = Primary();
        if (Accept("COLLATE"))
            Next();
        return a;
    }

    (string Sql, bool IsText) Primary()
    {
        string lToken = Next();
        string lUpper = lToken.ToUpperInvariant();
        if (lToken == "(")
        {
            var lInner = Is("SELECT") ? (Select(out _, out _), false) : Or();
            Expect(")");
            return ("(" + lInner.Item1 + ")", lInner.Item2);
        }
        if (lToken.StartsWith("'"))
            return (lToken, true);
        if (char.IsDigit(lToken[0]) || lToken == "*")
            return (lToken, false);
        if (lToken.StartsWith("@"))
            return (lToken, mVariables.TryGetValue(lToken, out bool lText) && lText);
        if (lUpper == "EXISTS")
        {
            Expect("(");
            string lExists = "EXISTS (" + Select(out _, out _) + ")";
            Expect(")");
            return (lExists, false);
        }
        if (lUpper == "CASE")
        {
            string lCase = "CASE";
            bool lText = false;
            while (Accept("WHEN"))
            {
                lCase += " WHEN " + Or().Sql;
                Expect("THEN");
                var lThen = Or();
                lCase += " THEN " + lThen.Sql;
                lText |= lThen.IsText;
            }
            if (Accept("ELSE"))
            {
                var lElse = Or();
                lCase += " ELSE " + lElse.Sql;
                lText |= lElse.IsText;
            }
            Expect("END");
            return (lCase + " END", lText);
        }
        if (Is("(") && !lToken.StartsWith("["))
            return Function(lUpper);
        string lColumn = Quote(lToken);
        while (Accept("."))
            lColumn += "." + Quote(Next());
        return (lColumn, false);
    }

    (string Sql, bool IsText) Function(string lName)
    {
        Expect("(");
        if (lName == "CONVERT")
        {
            var lType = DataType(true);
            Expect(",");
            string lValue = Or().Sql;
            Expect(")");
            // SQL Server truncates towards zero when it converts to int; MariaDB would round
            return (lType.Sql == "SIGNED" ? "CAST(TRUNCATE(" + lValue + ", 0) AS SIGNED)" : "CAST(" + lValue + " AS " + lType.Sql + ")", lType.IsText);
        }
        List<(string Sql, bool IsText)> lArgs = new List<(string Sql, bool IsText)> { Or() };
        while (Accept(","))
            lArgs.Add(Or());
        Expect(")");
        bool lIsText = TextFunctions.Contains(lName) || ((lName == "ISNULL" || lName == "COALESCE") && lArgs.Any(a => a.IsText));
        return ((lName == "ISNULL" ? "IFNULL" : lName) + "(" + string.Join(", ", lArgs.Select(a => a.Sql)) + ")", lIsText);
    }
}
