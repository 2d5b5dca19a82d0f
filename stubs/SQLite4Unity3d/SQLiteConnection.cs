// Stand-in for SQLite4Unity3d (sqlite-net for Unity): SQLiteConnection and TableQuery, handing the SQL to Microsoft.Data.Sqlite.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using Microsoft.Data.Sqlite;

namespace SQLite4Unity3d
{
    /// <summary>
    /// One open SQLite file. Model rows are read and written through their TableMapping; every value
    /// goes to SQLite as a parameter, identifiers only from the mapping.
    /// </summary>
    public class SQLiteConnection : IDisposable
    {
        private readonly SqliteConnection db;
        private readonly Dictionary<Type, TableMapping> mappings = new Dictionary<Type, TableMapping>();
        private readonly object sync = new object();

        public SQLiteConnection(string databasePath)
        {
            // No pooling, so Close releases the file.
            var csb = new SqliteConnectionStringBuilder { DataSource = databasePath, Pooling = false };
            db = new SqliteConnection(csb.ToString());
            Run(() => { db.Open(); return 0; });
        }

        public TableMapping GetMapping(Type type)
        {
            if (type == null)
            {
                return null;
            }
            lock (sync)
            {
                TableMapping map;
                if (!mappings.TryGetValue(type, out map))
                {
                    map = new TableMapping(type);
                    mappings[type] = map;
                }
                return map;
            }
        }

        public int CreateTable<T>()
        {
            TableMapping map = GetMapping(typeof(T));
            string cols = string.Join(", ", map.Columns.Select(c => c.SqlDecl()));
            // This only creates a missing table and leaves an existing one as it is, so properties
            // added to the class later get no column. sqlite-net's CreateTable instead migrates an
            // existing table by adding the columns it lacks.
            return Execute("create table if not exists " + Quote(map.TableName) + " (" + cols + ")");
        }

        public int DropTable<T>()
        {
            return Execute("drop table if exists " + Quote(GetMapping(typeof(T)).TableName));
        }

        public TableQuery<T> Table<T>() where T : new()
        {
            return new TableQuery<T>(this);
        }

        public int Insert(object obj)
        {
            if (obj == null)
            {
                return 0;
            }
            TableMapping map = GetMapping(obj.GetType());
            TableMapping.Column[] cols = map.InsertColumns.ToArray();
            string sql = "insert into " + Quote(map.TableName) + " (" + string.Join(", ", cols.Select(c => Quote(c.Name)))
                + ") values (" + string.Join(", ", cols.Select(c => "?")) + ")";
            lock (sync)
            {
                int n = Execute(sql, cols.Select(c => c.GetValue(obj)).ToArray());
                if (map.PK != null && map.PK.IsAutoInc)
                {
                    // The new key goes back into the object, as the library does.
                    map.PK.SetValue(obj, Scalar("select last_insert_rowid()"));
                }
                return n;
            }
        }

        /// <summary>Writes every column of obj to the row with obj's primary key.</summary>
        public int Update(object obj)
        {
            if (obj == null)
            {
                return 0;
            }
            TableMapping map = GetMappingWithPK(obj.GetType());
            TableMapping.Column[] cols = map.Columns.Where(c => !c.IsPK).ToArray();
            if (cols.Length == 0)
            {
                return 0;
            }
            var args = cols.Select(c => c.GetValue(obj)).ToList();
            args.Add(map.PK.GetValue(obj));
            return Execute("update " + Quote(map.TableName) + " set " + string.Join(", ", cols.Select(c => Quote(c.Name) + " = ?"))
                + " where " + Quote(map.PK.Name) + " = ?", args.ToArray());
        }

        /// <summary>
        /// Partial update: writes only the named columns, with the given values, to the row of obj's
        /// table whose primary key is primaryKey, and keeps obj in step with what was written.
        /// </summary>
        public int Update(object obj, Dictionary<string, object> values, string primaryKey)
        {
            if (obj == null || values == null || values.Count == 0)
            {
                return 0;
            }
            TableMapping map = GetMappingWithPK(obj.GetType());
            var cols = new List<TableMapping.Column>();
            var args = new List<object>();
            foreach (KeyValuePair<string, object> kv in values)
            {
                TableMapping.Column col = map.Columns.FirstOrDefault(c => string.Equals(c.Name, kv.Key, StringComparison.OrdinalIgnoreCase));
                if (col == null)
                {
                    throw new ArgumentException("no column " + kv.Key + " in table " + map.TableName);
                }
                object value = kv.Value == null ? null : col.FromDb(kv.Value);
                col.SetValue(obj, value);
                cols.Add(col);
                args.Add(value);
            }
            args.Add(map.PK.FromDb(primaryKey));
            return Execute("update " + Quote(map.TableName) + " set " + string.Join(", ", cols.Select(c => Quote(c.Name) + " = ?"))
                + " where " + Quote(map.PK.Name) + " = ?", args.ToArray());
        }

        public int Delete(object obj)
        {
            if (obj == null)
            {
                return 0;
            }
            TableMapping map = GetMappingWithPK(obj.GetType());
            return Execute("delete from " + Quote(map.TableName) + " where " + Quote(map.PK.Name) + " = ?", map.PK.GetValue(obj));
        }

        public int DeleteAll<T>()
        {
            return Execute("delete from " + Quote(GetMapping(typeof(T)).TableName));
        }

        /// <summary>Runs the SQL (one or more statements), ? placeholders bound to args in order.</summary>
        public int Execute(string query, params object[] args)
        {
            // Microsoft.Data.Sqlite runs every statement in query, whereas sqlite-net prepares and
            // steps only the first statement of the text.
            return Run(() =>
            {
                using (SqliteCommand cmd = Command(query, args))
                {
                    return cmd.ExecuteNonQuery();
                }
            });
        }

        /// <summary>Reads the rows of a select as objects of the mapped type.</summary>
        public List<object> Query(TableMapping map, string query, params object[] args)
        {
            return Run(() =>
            {
                var result = new List<object>();
                using (SqliteCommand cmd = Command(query, args))
                using (SqliteDataReader reader = cmd.ExecuteReader())
                {
                    var cols = new TableMapping.Column[reader.FieldCount];
                    for (int i = 0; i < cols.Length; i++)
                    {
                        string name = reader.GetName(i);
                        cols[i] = map.Columns.FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
                    }
                    while (reader.Read())
                    {
                        object obj = Activator.CreateInstance(map.MappedType);
                        for (int i = 0; i < cols.Length; i++)
                        {
                            if (cols[i] != null)
                            {
                                cols[i].SetValue(obj, reader.GetValue(i));
                            }
                        }
                        result.Add(obj);
                    }
                }
                return result;
            });
        }

        public void Close()
        {
            lock (sync)
            {
                db.Close();
            }
        }

        public void Dispose()
        {
            lock (sync)
            {
                db.Dispose();
            }
        }

        private object Scalar(string query)
        {
            return Run(() =>
            {
                using (SqliteCommand cmd = Command(query, new object[0]))
                {
                    return cmd.ExecuteScalar();
                }
            });
        }

        private TableMapping GetMappingWithPK(Type type)
        {
            TableMapping map = GetMapping(type);
            if (map.PK == null)
            {
                throw new NotSupportedException("Cannot update or delete " + map.TableName + ": it has no PK");
            }
            return map;
        }

        private T Run<T>(Func<T> action)
        {
            lock (sync)
            {
                try
                {
                    return action();
                }
                catch (SqliteException e)
                {
                    throw SQLiteException.New((SQLite3.Result)e.SqliteErrorCode, e.Message);
                }
            }
        }

        /// <summary>Builds a command, turning each ? outside quotes into a named parameter @pN.</summary>
        private SqliteCommand Command(string query, object[] args)
        {
            SqliteCommand cmd = db.CreateCommand();
            cmd.CommandText = query;
            if (args == null || args.Length == 0)
            {
                // Run as written (a script may hold quotes in comments).
                return cmd;
            }
            var sql = new StringBuilder();
            char quote = '\0';
            int n = 0;
            foreach (char ch in query)
            {
                if (quote != '\0')
                {
                    if (ch == quote)
                    {
                        quote = '\0';
                    }
                    sql.Append(ch);
                }
                else if (ch == '\'' || ch == '"' || ch == '`')
                {
                    quote = ch;
                    sql.Append(ch);
                }
                else if (ch == '?')
                {
                    sql.Append("@p" + n++);
                }
                else
                {
                    sql.Append(ch);
                }
            }
            if (n != args.Length)
            {
                throw new ArgumentException("The query has " + n + " placeholders but " + args.Length + " values");
            }
            cmd.CommandText = sql.ToString();
            for (int i = 0; i < args.Length; i++)
            {
                cmd.Parameters.AddWithValue("@p" + i, TableMapping.Column.ToDb(args[i]));
            }
            return cmd;
        }

        private static string Quote(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }
    }

    /// <summary>
    /// The rows of one table. Enumerating reads the whole table and filters it in memory with the
    /// compiled predicates; every call reads the file afresh.
    /// </summary>
    public class TableQuery<T> : IEnumerable<T> where T : new()
    {
        private readonly SQLiteConnection connection;
        private readonly List<Func<T, bool>> filters;

        internal TableQuery(SQLiteConnection conn) : this(conn, new List<Func<T, bool>>())
        {
        }

        private TableQuery(SQLiteConnection conn, List<Func<T, bool>> filters)
        {
            connection = conn;
            this.filters = filters;
        }

        public TableQuery<T> Where(Expression<Func<T, bool>> predExpr)
        {
            var next = new List<Func<T, bool>>(filters);
            // The predicate runs as compiled C#, so any expression works. sqlite-net instead turns
            // the expression into a SQL where clause and throws NotSupportedException for
            // expressions it cannot translate.
            next.Add(predExpr.Compile());
            return new TableQuery<T>(connection, next);
        }

        public int Count()
        {
            return Rows().Count();
        }

        public int Count(Expression<Func<T, bool>> predExpr)
        {
            return Where(predExpr).Count();
        }

        public T First()
        {
            return Rows().First();
        }

        public IEnumerator<T> GetEnumerator()
        {
            return Rows().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private IEnumerable<T> Rows()
        {
            TableMapping map = connection.GetMapping(typeof(T));
            IEnumerable<T> rows = connection.Query(map, "select * from \"" + map.TableName + "\"").Cast<T>().ToList();
            foreach (Func<T, bool> f in filters)
            {
                rows = rows.Where(f);
            }
            return rows;
        }
    }
}
