/*
 * Reads report resources from the database, either through the unit of work or over a raw
 * DbConnection. It can run an ad hoc SQL query over a list of ids, turn named blobs into streams,
 * and cache XSL stylesheets as files in the temp folder. Blobs are stored as text and turned back
 * into bytes with code page 1252. When those bytes start with the two checked values, they are
 * opened as a ZIP archive and its first entry is returned instead.
 */
using Google.Protobuf.Collections;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using Ixletor.Db.Models;
using Ixletor.Db.Services;

namespace Ixletor.Reporting.Services
{
    public static class DBHelper
    {
        /// <summary>
        /// Each id is appended with a leading comma, followed by a closing parenthesis, so strSQL
        /// must already end inside an open list that holds a first item. For example, "... IN (0"
        /// with ids 3 and 5 becomes "... IN (0, 3, 5)".
        /// </summary>
        public static DataTable QueryDBWithSQL(string strSQL, RepeatedField<int> ids, DbConnection con)
        {
            foreach (int id in ids)
            {
                strSQL += $", {id}";
            }
            strSQL += ")";
            DbCommand dbCommand = con.CreateCommand();
            dbCommand.CommandType = CommandType.Text;
            dbCommand.CommandText = strSQL;
            DataTable dataTable = new DataTable();
            dataTable.Load(dbCommand.ExecuteReader());
            return dataTable;
        }

        /// <summary>
        /// Looks the blob up by exact name and returns Stream.Null when no row matches. Stored
        /// empty text yields an empty MemoryStream rather than Stream.Null.
        /// </summary>
        public static async Task<Stream> GetBlobFromDB(string blobBezeichnung, UnitOfWork uow)
        {
            string str = await uow.GetTdLock(() => uow.Context.TblBlobs
                .Where(b => b.Bezeichnung == blobBezeichnung)
                .Select(b => b.Blob)
                .FirstOrDefaultAsync());
            if (str == null)
                return Stream.Null;
            byte[] bytes = Encoding.GetEncoding(1252).GetBytes(str);
            if (bytes.Length > 1 && bytes[0] == 80 && bytes[1] == 75)
            {
                // The entry is copied into its own stream and rewound, so the result stays
                // readable after the archive is disposed. An archive without entries falls
                // through, and the raw bytes are returned.
                using var memoryStream1 = new MemoryStream(bytes);
                using var zipArchive = new ZipArchive(memoryStream1);
                var entry = zipArchive.Entries.FirstOrDefault();
                if (entry != null)
                {
                    var memoryStream2 = new MemoryStream();
                    entry.Open().CopyTo(memoryStream2);
                    memoryStream2.Position = 0L;
                    return memoryStream2;
                }
            }
            return new MemoryStream(bytes);
        }

        public static Stream GetBlobFromDB(string blobBezeichnung, DbConnection con)
        {
            // LIKE lets % and _ in the name act as wildcards, and ExecuteScalar takes the first
            // column of the first matching row. A null name, no match and a value that is not a
            // string all end in Stream.Null.
            string cmdText = "Select BLOB From tblBLOB b Where b.Bezeichnung like @bezeichnung";
            DbCommand dbCommand = con.CreateCommand();
            dbCommand.CommandType = CommandType.Text;
            dbCommand.CommandText = cmdText;
            DbParameter parameter = dbCommand.CreateParameter();
            parameter.ParameterName = "@bezeichnung";
            parameter.Value = (object)blobBezeichnung ?? DBNull.Value;
            dbCommand.Parameters.Add(parameter);
            string str = dbCommand.ExecuteScalar() as string ?? string.Empty;
            if (string.IsNullOrEmpty(str))
                return Stream.Null;
            byte[] bytes = Encoding.GetEncoding(1252).GetBytes(str);
            if (bytes.Length > 1 && bytes[0] == 80 && bytes[1] == 75)
            {
                using var memoryStream1 = new MemoryStream(bytes);
                using var zipArchive = new ZipArchive(memoryStream1);
                var entry = zipArchive.Entries.FirstOrDefault();
                if (entry != null)
                {
                    var memoryStream2 = new MemoryStream();
                    entry.Open().CopyTo(memoryStream2);
                    memoryStream2.Position = 0L;
                    return memoryStream2;
                }
            }
            return new MemoryStream(bytes);
        }

        public static string getXSLFromDBToDisk(string xslFilename, DbConnection con)
        {
            string tempPath = Path.GetTempPath();
            // A cached copy younger than 30 minutes is returned without a database read. A file
            // written 29 minutes ago is reused, while one written 31 minutes ago is fetched and
            // overwritten.
            if (File.Exists(tempPath + "motile\\transdok\\xsl\\" + xslFilename))
            {
                DateTime lastWriteTime = File.GetLastWriteTime(tempPath + "motile\\transdok\\xsl\\" + xslFilename);
                TimeSpan timeSpan = DateTime.Now - lastWriteTime;
                if (timeSpan.TotalMinutes < 30.0)
                    return tempPath + "motile\\transdok\\xsl\\" + xslFilename;
            }
            Stream blobFromDB = GetBlobFromDB(xslFilename, con);
            // A name with no stored stylesheet writes no empty file into the cache.
            if (blobFromDB == Stream.Null)
                throw new FileNotFoundException($"Stylesheet {xslFilename} is not stored in tblBLOB.", xslFilename);
            Directory.CreateDirectory(tempPath + "motile\\transdok\\xsl\\");
            using (var fileStream = new FileStream(tempPath + "motile\\transdok\\xsl\\" + xslFilename, FileMode.Create, FileAccess.Write))
                blobFromDB.CopyTo(fileStream);
            var xml = new XmlDocument();
            // The copy to disk left the stream at its end, so it is rewound before parsing.
            blobFromDB.Position = 0L;
            xml.Load(blobFromDB);
            var xmlNamespaceManager = new XmlNamespaceManager(xml.NameTable);
            xmlNamespaceManager.AddNamespace("xsl", "http://www.w3.org/1999/XSL/Transform");
            // Each href is fetched as a file name into the same folder. Because the current file
            // is written before its dependencies are fetched, a cycle of imports or includes stops
            // at the fresh cache entry instead of recursing endlessly.
            if (xml.SelectNodes(".//xsl:import", xmlNamespaceManager) is { } xmlNodeList1)
                foreach (XmlNode node in xmlNodeList1)
                {
                    if (node.Attributes["href"] is { } attribute)
                        getXSLFromDBToDisk(attribute.Value, con);
                }
            if (xml.SelectNodes(".//xsl:include", xmlNamespaceManager) is { } xmlNodeList2)
                foreach (XmlNode node in xmlNodeList2)
                {
                    if (node.Attributes["href"] is { } attribute)
                        getXSLFromDBToDisk(attribute.Value, con);
                }
            return tempPath + "motile\\transdok\\xsl\\" + xslFilename;
        }
    }
}
