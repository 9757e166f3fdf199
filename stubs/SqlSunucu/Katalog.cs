// Stand-in for SQL Server: the sys.* and INFORMATION_SCHEMA views that the program reads,
// built over DuckDB's own catalog for the database in use.
namespace SqlSunucu;

internal static class Katalog
{
    /// <summary>Kurulan index'lerin kaydı (CREATE/DROP INDEX bunu günceller).</summary>
    public const string IndeksTablosu = "memory.main.sunucu_indeksleri";

    static string Db(string db) => "'" + db.Replace("'", "''") + "'";

    /// <summary>DuckDB tipinden SQL Server system_type_id.</summary>
    const string TipKimligi = "CASE WHEN data_type LIKE 'DECIMAL%' THEN 106 WHEN data_type = 'INTEGER' THEN 56 WHEN data_type = 'BIGINT' THEN 127 "
        + "WHEN data_type = 'SMALLINT' THEN 52 WHEN data_type = 'DOUBLE' THEN 62 WHEN data_type = 'FLOAT' THEN 59 WHEN data_type = 'BOOLEAN' THEN 104 "
        + "WHEN data_type = 'TIMESTAMP' THEN 61 WHEN data_type = 'DATE' THEN 40 WHEN data_type = 'BLOB' THEN 165 ELSE 231 END";

    public const string TipAdlari = " WHEN 106 THEN 'decimal' WHEN 56 THEN 'int' WHEN 127 THEN 'bigint' WHEN 52 THEN 'smallint' WHEN 62 THEN 'float' "
        + "WHEN 59 THEN 'real' WHEN 104 THEN 'bit' WHEN 61 THEN 'datetime' WHEN 40 THEN 'date' WHEN 165 THEN 'varbinary' WHEN 231 THEN 'nvarchar' "
        + "WHEN 35 THEN 'text' WHEN 99 THEN 'ntext' WHEN 34 THEN 'image'";

    /// <summary>sys.X ya da INFORMATION_SCHEMA.X için alt sorgu; başka bir ad için null.</summary>
    public static string Gorunum(string sema, string ad, string db)
    {
        string s = sema.ToUpperInvariant(), a = ad.ToUpperInvariant();
        if (s == "SYS")
            switch (a)
            {
                case "DATABASES":
                    // state_desc is always 'ONLINE' here, whereas SQL Server reports each
                    // database's actual state.
                    return "SELECT database_name AS name, 'ONLINE' AS state_desc FROM duckdb_databases() "
                        + "WHERE NOT internal AND database_name NOT IN ('memory', 'system', 'temp')";
                case "TABLES":
                    return "SELECT table_oid AS object_id, table_name AS name, 1 AS schema_id FROM duckdb_tables() WHERE database_name = " + Db(db);
                case "COLUMNS":
                    return "SELECT table_oid AS object_id, column_name AS name, " + TipKimligi + " AS system_type_id FROM duckdb_columns() WHERE database_name = " + Db(db);
                case "INDEXES":
                    return "SELECT t.table_oid AS object_id, i.ad AS name FROM " + IndeksTablosu + " i "
                        + "JOIN duckdb_tables() t ON t.database_name = i.db AND lower(t.table_name) = lower(i.tablo) WHERE i.db = " + Db(db);
                case "PARTITIONS":
                    // Every table gets exactly one row with index_id 1 here, while SQL Server
                    // gives 0 for a heap and one row per index.
                    return "SELECT table_oid AS object_id, table_oid AS partition_id, 1 AS index_id FROM duckdb_tables() WHERE database_name = " + Db(db);
                case "ALLOCATION_UNITS":
                    // total_pages is derived from DuckDB's size estimate, not counted from
                    // allocated pages as SQL Server does.
                    return "SELECT table_oid AS container_id, CAST(estimated_size / 50 + 1 AS BIGINT) AS total_pages "
                        + "FROM duckdb_tables() WHERE database_name = " + Db(db);
            }
        if (s == "INFORMATION_SCHEMA")
            switch (a)
            {
                case "TABLES":
                    return "SELECT table_name AS TABLE_NAME FROM duckdb_tables() WHERE database_name = " + Db(db);
                case "COLUMNS":
                    return "SELECT table_name AS TABLE_NAME, column_name AS COLUMN_NAME FROM duckdb_columns() WHERE database_name = " + Db(db);
            }
        return null;
    }
}
