/*
 * Looks up an address string by calling the PostgreSQL function public.get_adres through Npgsql,
 * using the connection string in SABITLER.OsmBaglanti. getOsmAdres opens a new connection for each
 * call and returns the first column of the first row. An empty result or any exception becomes an
 * empty string, and an exception's message is logged first.
 */
using System;
using Npgsql;
using NpgsqlTypes;
using System.Data;

namespace SocketAsyncServer.dormelia
{
    public class npg
    {

        public string getOsmAdres(string enlem, string boylam)
        {
            try
            {
                // PostgreSQL bağlantı bilgileri
                string connectionString = SABITLER.OsmBaglanti;

                // Arguments go in as boylam then enlem, the reverse of this method's own parameter
                // order.
                string query = "SELECT public.get_adres(@boylam,@enlem)";

                // Bağlantıyı oluştur ve sorguyu çalıştır
                using (NpgsqlConnection conn = new NpgsqlConnection(connectionString))
                {
                    using (NpgsqlCommand cmd = new NpgsqlCommand(query))
                    {
                        // NpgsqlDbType.Unknown sends the value without a fixed type so the server
                        // resolves it; a null argument is sent as an empty string.
                        cmd.Parameters.Add(new NpgsqlParameter("boylam", NpgsqlDbType.Unknown) { Value = boylam ?? "" });
                        cmd.Parameters.Add(new NpgsqlParameter("enlem", NpgsqlDbType.Unknown) { Value = enlem ?? "" });
                        if (cmd.Connection == null)
                            cmd.Connection = conn;
                        if (cmd.Connection.State != ConnectionState.Open)
                            cmd.Connection.Open();
                        lock (cmd)
                        {

                            // SQL komutunu çalıştır ve sonucu oku
                            NpgsqlDataReader read = cmd.ExecuteReader(CommandBehavior.Default);
                            read.Read();
                            if (read != null && read.HasRows)
                            {
                                // The cast expects a text value, so a SQL NULL result throws
                                // InvalidCastException, which the catch below turns into an empty
                                // string.
                                return (string)read[0];

                            }
                        }
                    }

                }
                // Reached when the reader reports no rows.
                return "";
            }
            catch (Exception ex)
            {
                logYonetimi.logYaz("HATA Oluştu: " + ex.Message);
                return "";
            }

        }

    }
}
