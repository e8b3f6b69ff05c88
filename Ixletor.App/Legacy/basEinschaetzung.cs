/*
 * Turns one senior's data into HTML. It builds a report query, has basSQLXML generate the SQL, and
 * joins the XML fragments that the query returns under a ROOT element. It then copies the
 * stylesheet and every file it refers to from blob storage into the transdok folder under common
 * application data, and transforms the XML with the stylesheet. The form list comes from the
 * StateContainer, which the data sheet component also reads.
 */
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Xsl;

using Google.Protobuf.WellKnownTypes;

using Microsoft.Data.SqlClient;

using Ixletor.Db;
using Ixletor.Db.Services;
using Ixletor.Db.XmlQueries;
using Ixletor.App.Services;
using Ixletor.Reporting;
using Ixletor.Reporting.Queries;

namespace Ixletor.App.Legacy;
public class basEinschaetzung
{

  private readonly basSQLXML _basSQLXML;
  private readonly DataContext _dataContext;
  private readonly tdBLOB _tdBLOB;
  private readonly StateContainer _stateContainer;

  public basEinschaetzung(
    basSQLXML basSQLXML,
    DataContext dataContext,
    tdBLOB tdBLOB,
    StateContainer stateContainer
  )
  {
    _basSQLXML = basSQLXML;
    _dataContext = dataContext;
    _tdBLOB = tdBLOB;
    _stateContainer = stateContainer;
  }

  /// <summary>
  /// A modus of 1 selects Pflege, and any other value selects Verwaltung. A format of 2 leaves out
  /// the date, which is otherwise sent as a UTC timestamp. A format of 1 uses tdXSLFormular.xsl,
  /// and any other format uses tdSenior2HTML.xsl.
  /// </summary>
  public async Task<string> tdDatenblatt(int seniorId, int modus, int format, DateTime date)
  {
    var query = new RptVerlegungQuery
    {
      Query = new VerlegungQuery
      {
        Senior2Datum = format == 2 ? null : date.ToUniversalTime().ToTimestamp(),
        FormularDatenblatt = modus == 1 ? FormularDatenblatt.Pflege : FormularDatenblatt.Verwaltung,
        Settings = new VerlegungSettings()
      }
    };
    foreach (var (path, konnektor) in _stateContainer.Formulare)
    {
      // Each (path, konnektor) pair is merged into a single form entry.
      query.Query.Formulare.Add(FormulareHelper.Merge((path, konnektor)));
    }
    query.Query.SeniorIds.Add(seniorId);
    if (format == 1)
    {
      string formularxml = await tdGetFormular(query, "tdXSLFormular.xsl");
      return formularxml;
    }
    string Senior2xml = await tdGetFormular(query, "tdSenior2HTML.xsl");
    return Senior2xml;

  }

  /// <summary>
  /// Runs the generated SQL and renders the result through the named stylesheet, which is fetched
  /// from blob storage.
  /// </summary>
  private async Task<string> tdGetFormular(RptVerlegungQuery query, string strXSL)
  {
    StringBuilder sb = new();
    await _basSQLXML.tdExportSQL(sb, query.Query);
    string strSQL = sb.ToString();
    using UnitOfWork uow = await _dataContext.GetUow("C:\\projects\\ixletor\\src\\Ixletor.App\\Legacy\\basEinschaetzung.cs");
    // The SQL runs inside the callback passed to GetTdLock2, and that callback's string becomes
    // xmlResult.
    string? xmlResult = await uow.GetTdLock2(async cn =>
    {
      using SqlCommand cmd = (SqlCommand)cn.CreateCommand();
      cmd.CommandText = strSQL;
      cmd.CommandType = System.Data.CommandType.Text;

      using var reader = await cmd.ExecuteReaderAsync();
      StringBuilder xml = new();
      xml.Append("<ROOT>");
      // Reads every result set and appends column 0 of each row. Each result set that has rows
      // ends with a line break. For example, sets holding "<a/>" and "<b/>" give
      // "<ROOT><a/>\n<b/>\n</ROOT>".
      do
      {
        var name = reader.GetName(0);

        if (reader.HasRows)
        {
          while (await reader.ReadAsync())
          {
            xml.Append(reader.GetString(0));
          }

          xml.AppendLine();
        }
      }
      while (await reader.NextResultAsync());

      xml.Append("</ROOT>");

      return xml.ToString();
    });

    string? xml = xmlResult;
    // A null or empty result skips the transform and returns an empty string.
    if (string.IsNullOrEmpty(xml))
    {
      return string.Empty;
    }

    // välillä xsl puuttuu packagesta. Kaikki xsldokumentit on kopioitu turhan varmuuden vuoksi levylle.
    // copy xsl data from blob to programdata
    string fileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "transdok", strXSL);

    var inputXmlDoc = XDocument.Parse(xml);
    using var inputXml = inputXmlDoc.CreateReader();
    // The stylesheet is written to disk because the transform loads it from a file path. Relative
    // references inside it then resolve against that folder.
    var xsltContent = await _tdBLOB.ReadBlob(strXSL);
    await File.WriteAllBytesAsync(fileName ?? "", xsltContent);

    // copy xslt referenced xml files
    string xsltXml = Encoding.GetEncoding(1252).GetString(xsltContent);
    var parser = new LinkParser();
    // The raw bytes are decoded as code page 1252 only so the text can be scanned for references.
    // Each referenced blob is written next to the stylesheet, once per occurrence.
    foreach (var xslRef in parser.GetXslReferences(xsltXml))
    {
      byte[] bytes = await _tdBLOB.ReadBlob(xslRef);
      await File.WriteAllBytesAsync(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "transdok", xslRef) ?? "", bytes);
    }

    //set the XmlReaderSettings DtdProcessing to Parse
    var settings = new XmlReaderSettings
    {
      DtdProcessing = DtdProcessing.Parse
    };
    // Konvertierung in HTML mit XSLTransfom.
    using var xslt = XmlReader.Create(fileName, settings);
    // DTD parsing stays enabled because the stylesheet may declare entities, such as the NDATA
    // JPEG ones. Scripts are disabled, and XmlUrlResolver loads imports and documents relative to
    // the file.
    var trans = new XslCompiledTransform();
    var xsltSettings = new XsltSettings();
    xsltSettings.EnableScript = false;
    trans.Load(xslt, xsltSettings, new XmlUrlResolver());

    using var memoryStream = new MemoryStream();
    // The output goes to memory and is read back as a UTF-8 string.
    trans.Transform(inputXml, new XsltArgumentList(), new StreamWriter(memoryStream, Encoding.UTF8));
    memoryStream.Position = 0;
    using var reader = new StreamReader(memoryStream, Encoding.UTF8);
    var rv = reader.ReadToEnd();
    var css = "span {display: inline-block;} \n" +
      "p {margin: 0;}\n" +
      "body { width:  650px;}\n";
    // Adds layout rules before every "</style>". Output with no style element is returned
    // unchanged.
    rv = rv.Replace("</style>", css + "</style>");
    return rv;
  }
}
