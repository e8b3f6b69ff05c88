/*
 * Reads a named blob from tblBLOB. It takes the row with the highest Version among those whose
 * Bezeichnung matches the name, with * used as a LIKE wildcard. The stored text is turned back
 * into bytes. When those bytes begin with the zip signature, the first archive entry is unpacked
 * and returned instead.
 */
using Dapper;
using Microsoft.Data.SqlClient;
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using Ixletor.Db.Services;
using System.IO.Compression;
using System.IO;

namespace Ixletor.App.Legacy
{
    public class tdBLOB
    {
        private readonly DataContext _dataContext;

        /// <summary>
        /// Compared with the first four bytes of a blob to tell a zip archive from raw data.
        /// </summary>
        private static readonly byte[] zip = { 80, 75, 3, 4 };

        public tdBLOB(DataContext dataContext) 
        {
            _dataContext = dataContext;
        }

        public async Task<byte[]> ReadBlob(string name)
        {

            // A null or empty name returns an empty array without opening a unit of work.
            if (string.IsNullOrEmpty(name))
                
                return Array.Empty<byte>();

            

            using (var unitOfWork = await _dataContext.GetUow())
            {
                string strSQL = "SELECT TOP 1 Version, BLOB as " +

                      " BLOB \n" +

                      "FROM tblBLOB WHERE Bezeichnung like @name ORDER BY Version desc";


                var result = await unitOfWork
                        .GetTdLock2<(string Version, byte[] byBLOB)>(async cn =>
                        {
                            DbCommand cmd = cn.CreateCommand();
                            cmd.CommandText = strSQL;
                            var parameter = cmd.CreateParameter();
                            parameter.ParameterName = "@name";
                            // For example, "Vorlage*" is sent as "Vorlage%" and matches every
                            // Bezeichnung starting with "Vorlage".
                            parameter.Value = tdFJoker(name);
                            cmd.Parameters.Add(parameter);
                            using var reader = await cmd.ExecuteReaderAsync();

                            if (await reader.ReadAsync())
                            {
                                // Code page 1252 maps each character to one byte, restoring the
                                // stored bytes.
                                var byBLOB = Encoding.GetEncoding(1252).GetBytes(reader.GetString(1));
                                return (reader.GetString(0), byBLOB);
                            }
                            // When no row matches, both parts are null, and the caller below
                            // answers with an empty array.
                            return (null, null);
                        }, null);

                if (result.Item1 == null && result.byBLOB == null)
                    return Array.Empty<byte>();

                //Farst du den Header des ZIP-Archivs?

                if (result.byBLOB.Take(4).SequenceEqual(zip))
                {
                    using var inputstream = new MemoryStream(result.byBLOB);
                    using var archive = new ZipArchive(inputstream);
                    // Only the first entry is returned. An archive without entries makes First
                    // throw.
                    var archiveEntry = archive.Entries.First();

                    using var stream = archiveEntry.Open();
                    {

                        using var SourceStream = new MemoryStream();
                        {
                            stream.CopyTo(SourceStream);
                            return SourceStream.ToArray();
                        }
                    }
                }
                else
                    return result.byBLOB;
            }

        }

        private string tdFJoker(string name)
        {
            return name?.Replace("*","%");
        }
    }
}
