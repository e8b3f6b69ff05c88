/*
 * Maps the tenant tables onto PostgreSQL through Npgsql and tells listeners when a component
 * changes an entity field. The connection string can arrive either before or after the context is
 * configured. If it comes before, OnConfiguring picks it up. If it comes after, the
 * ConnectionString setter swaps the live connection string itself. OnModelCreating first declares
 * keys, relations and column defaults, then ends with ApplyPostgresNames, which renames every
 * table and column and adjusts date and bool column types.
 */
using System.Text;
using Ixletor.Db.Models;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace Ixletor.Db;

/// <summary>The database context of one tenant database (PostgreSQL). Table and column names are the
/// SQL Server names as PostgreSQL stores them unquoted: ASCII letters lower case, umlauts as written.</summary>
public partial class TdContext : DbContext
{
    /// <summary>
    /// Raw value as callers set it; it is only converted by SqlServerStandIn.ToNpgsql when it is
    /// handed to Npgsql.
    /// </summary>
    private string? _connectionString;
    /// <summary>
    /// Set by OnConfiguring. Until then the setter only stores the value, because OnConfiguring
    /// will read it.
    /// </summary>
    private bool _configured;

    /// <summary>
    /// With no options, OnConfiguring alone picks the provider and connection.
    /// </summary>
    public TdContext()
    {
    }

    public TdContext(DbContextOptions<TdContext> options)
        : base(options)
    {
    }

    /// <summary>The tenant connection string in SQL Server form; used for the connection when set
    /// (the options registered at start only hold a placeholder).</summary>
    public string? ConnectionString
    {
        get => _connectionString;
        set
        {
            _connectionString = value;
            // A null or empty value is stored, but the current connection string is left as it
            // was.
            if (_configured && !string.IsNullOrEmpty(value))
                Database.SetConnectionString(Microsoft.Data.SqlClient.SqlServerStandIn.ToNpgsql(value));
        }
    }

    /// <summary>A field of an entity (or of an edit model standing for it) was changed by some component.</summary>
    public event EventHandler<EntityChangedEventArgs>? EntityChanged;

    /// <summary>
    /// The sender is always this context. The source component and a FieldIdentifier built from
    /// entity and fieldName travel in the args. Nothing happens if no handler is attached.
    /// </summary>
    public void PublishFieldChangedEvent(object source, object entity, string fieldName)
    {
        EntityChanged?.Invoke(this, new EntityChangedEventArgs(source, entity, new FieldIdentifier(entity, fieldName)));
    }

    /// <summary>
    /// Table names come from the entity class name, not from these property names: TblPflegeStuves
    /// maps to table tblpflegestufe.
    /// </summary>
    public virtual DbSet<TblBezugspersonGruppe> TblBezugspersonGruppes { get; set; }
    public virtual DbSet<TblBezugspersonKontakt> TblBezugspersonKontakts { get; set; }
    public virtual DbSet<TblBezugspersonKostenträgerInfo> TblBezugspersonKostenträgerInfos { get; set; }
    public virtual DbSet<TblBezugspersonTyp> TblBezugspersonTyps { get; set; }
    public virtual DbSet<TblBezugspersonen> TblBezugspersonens { get; set; }
    public virtual DbSet<TblBild> TblBilds { get; set; }
    public virtual DbSet<TblBlob> TblBlobs { get; set; }
    public virtual DbSet<TblGruppeBezugsperson> TblGruppeBezugspeople { get; set; }
    public virtual DbSet<TblGruppePflegerZr> TblGruppePflegerZrs { get; set; }
    public virtual DbSet<TblGruppeSenior> TblGruppeSeniors { get; set; }
    public virtual DbSet<TblGruppeSeniorZr> TblGruppeSeniorZrs { get; set; }
    public virtual DbSet<TblLand> TblLands { get; set; }
    public virtual DbSet<TblPflegeStufe> TblPflegeStuves { get; set; }
    public virtual DbSet<TblPflegeStufePunkt> TblPflegeStufePunkts { get; set; }
    public virtual DbSet<TblPflegeStufeSystem> TblPflegeStufeSystems { get; set; }
    public virtual DbSet<TblPfleger> TblPflegers { get; set; }
    public virtual DbSet<TblPfleger1> TblPfleger1s { get; set; }
    public virtual DbSet<TblPflegerBezugspersonen> TblPflegerBezugspersonens { get; set; }
    public virtual DbSet<TblPflegerGruppeZr> TblPflegerGruppeZrs { get; set; }
    public virtual DbSet<TblPflegerTeam> TblPflegerTeams { get; set; }
    public virtual DbSet<TblPlz> TblPlzs { get; set; }
    public virtual DbSet<TblSenior> TblSeniors { get; set; }
    public virtual DbSet<TblSenior1> TblSenior1s { get; set; }
    public virtual DbSet<TblSenior2> TblSenior2s { get; set; }
    public virtual DbSet<TblSeniorAbwesenheit> TblSeniorAbwesenheits { get; set; }
    public virtual DbSet<TblSeniorBelegung> TblSeniorBelegungs { get; set; }
    public virtual DbSet<TblSeniorBezugspersonen> TblSeniorBezugspersonens { get; set; }
    public virtual DbSet<TblSeniorGruppe> TblSeniorGruppes { get; set; }
    public virtual DbSet<TblSeniorGruppeZr> TblSeniorGruppeZrs { get; set; }
    public virtual DbSet<TblSeniorPflegeStufe> TblSeniorPflegeStuves { get; set; }
    public virtual DbSet<TblSeniorPflegeStufeDetail> TblSeniorPflegeStufeDetails { get; set; }
    public virtual DbSet<TblStation> TblStations { get; set; }
    public virtual DbSet<TblTeam> TblTeams { get; set; }
    public virtual DbSet<TblVersicherung> TblVersicherungs { get; set; }
    public virtual DbSet<TblVodamepLog> TblVodamepLogs { get; set; }
    public virtual DbSet<TblZimmer> TblZimmers { get; set; }

    /// <summary>
    /// Runs once per context instance, the first time the context needs its options.
    /// </summary>
    protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
    {
        // A connection string set on the context wins over the placeholder of the registered options.
        if (!string.IsNullOrEmpty(_connectionString))
            optionsBuilder.UseNpgsql(Microsoft.Data.SqlClient.SqlServerStandIn.ToNpgsql(_connectionString));
        else if (!optionsBuilder.IsConfigured)
            optionsBuilder.UseNpgsql();
        // From here on, a new ConnectionString value is pushed straight into Database.
        _configured = true;
    }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<TblBezugspersonGruppe>(e =>
        {
            // Composite key. A person can be in several groups, but the same pair may appear only
            // once.
            e.HasKey(x => new { x.BpersonId, x.GruppeBpersonId });
            e.HasOne(x => x.GruppeBperson).WithMany(x => x.TblBezugspersonGruppes).HasForeignKey(x => x.GruppeBpersonId);
        });
        // The class has no key property, so the key is the shadow int KontaktId; see
        // ShadowIdentityKey.
        modelBuilder.Entity<TblBezugspersonKontakt>(e => ShadowIdentityKey(e, "KontaktId"));
        modelBuilder.Entity<TblBezugspersonKostenträgerInfo>(e =>
        {
            e.HasKey(x => x.BpersonId);
            // The key is shared with the person row, so the caller must supply it; the database
            // does not generate it.
            e.Property(x => x.BpersonId).ValueGeneratedNever();
        });
        modelBuilder.Entity<TblBezugspersonTyp>(e => e.HasKey(x => x.BezugsTypId));
        modelBuilder.Entity<TblBezugspersonen>(e =>
        {
            e.HasKey(x => x.BpersonId);
            e.HasOne(x => x.BezugsTyp).WithMany().HasForeignKey(x => x.BezugsTypId);
            e.HasMany(x => x.TblBezugspersonKontakts).WithOne().HasForeignKey(x => x.BpersonId);
        });
        modelBuilder.Entity<TblBild>(e =>
        {
            e.HasKey(x => x.BildId);
            // Filled by PostgreSQL on insert when the code leaves it unset.
            e.Property(x => x.BildGuid).HasDefaultValueSql("gen_random_uuid()");
        });
        modelBuilder.Entity<TblBlob>(e =>
        {
            ShadowIdentityKey(e, "BlobId");
            // PostgreSQL text cannot hold NUL, so the bytes are stored as bytea and handed to the
            // code as the one-char-per-byte text (code page 1252) it expects.
            Encoding cp1252 = CodePagesEncodingProvider.Instance.GetEncoding(1252)!;
            // The round trip is one char to one byte in code page 1252, so string length equals
            // byte length.
            e.Property(x => x.Blob).HasColumnType("bytea").HasConversion(new ValueConverter<string, byte[]>(
                s => cp1252.GetBytes(s), b => cp1252.GetString(b)));
        });
        modelBuilder.Entity<TblGruppeBezugsperson>(e => e.HasKey(x => x.GruppeBpersonId));
        modelBuilder.Entity<TblGruppePflegerZr>(e =>
        {
            e.HasKey(x => x.GruppePflegerZrid);
            // The foreign key is the shadow property GruppePflegerZrid, because TblPflegerGruppeZr
            // has no CLR property for it.
            e.HasMany(x => x.TblPflegerGruppeZrs).WithOne().HasForeignKey("GruppePflegerZrid");
        });
        modelBuilder.Entity<TblGruppeSenior>(e =>
        {
            e.HasKey(x => x.GruppeSeniorId);
            e.HasMany(x => x.TblSeniorGruppes).WithOne(x => x.GruppeSenior).HasForeignKey(x => x.GruppeSeniorId);
        });
        modelBuilder.Entity<TblGruppeSeniorZr>(e => ShadowIdentityKey(e, "GruppeSeniorZrid"));
        modelBuilder.Entity<TblLand>(e => e.HasKey(x => x.Land));
        modelBuilder.Entity<TblPflegeStufe>(e =>
        {
            e.HasKey(x => x.PflegeStufeId);
            e.HasOne(x => x.PflegeStufeSystem).WithMany().HasForeignKey(x => x.PflegeStufeSystemId);
        });
        modelBuilder.Entity<TblPflegeStufePunkt>(e => e.HasKey(x => x.PflegeStufePunktId));
        modelBuilder.Entity<TblPflegeStufeSystem>(e => e.HasKey(x => x.PflegeStufeSystemId));
        modelBuilder.Entity<TblPfleger>(e =>
        {
            e.HasKey(x => x.PflegerId);
            // Same rule as for TblSenior: an unset status is stored as 0.
            e.Property(x => x.Status).HasDefaultValue((short)0);
        });
        modelBuilder.Entity<TblPfleger1>(e =>
        {
            e.HasKey(x => x.PflegerId);
            // The key is given by the caller, not generated.
            e.Property(x => x.PflegerId).ValueGeneratedNever();
        });
        modelBuilder.Entity<TblPflegerBezugspersonen>(e =>
        {
            e.HasKey(x => x.BezugId);
            e.HasOne(x => x.Bperson).WithMany().HasForeignKey(x => x.BpersonId);
            e.HasOne(x => x.Pfleger).WithMany().HasForeignKey(x => x.PflegerId);
        });
        modelBuilder.Entity<TblPflegerGruppeZr>(e =>
        {
            ShadowIdentityKey(e, "PflegerGruppeZrid");
            // These columns exist only as shadow properties. Code reaches them through
            // Entry(...).Property or EF.Property, not through the class.
            e.Property<int?>("PflegerId");
            e.Property<DateTime?>("VonDatum");
            e.Property<DateTime?>("BisDatum");
        });
        modelBuilder.Entity<TblPflegerTeam>(e => e.HasKey(x => new { x.PflegerId, x.TeamId }));
        // A postal code can have several places, so the place is part of the key.
        modelBuilder.Entity<TblPlz>(e => e.HasKey(x => new { x.Plz, x.Ort }));
        modelBuilder.Entity<TblSenior>(e =>
        {
            e.HasKey(x => x.SeniorId);
            // A status left empty is stored as 0, so the lists' "Status & 2 = 0" show the row.
            e.Property(x => x.Status).HasDefaultValue((short)0);
            // One-to-one relation. TblSenior1.SeniorId is both the foreign key and, see below,
            // TblSenior1's own key.
            e.HasOne(x => x.TblSenior1).WithOne().HasForeignKey<TblSenior1>(x => x.SeniorId);
            e.HasMany(x => x.TblSeniorAbwesenheits).WithOne().HasForeignKey(x => x.SeniorId);
            e.HasMany(x => x.TblSeniorBelegungs).WithOne(x => x.Senior).HasForeignKey(x => x.SeniorId);
            e.HasMany(x => x.TblSeniorPflegeStuves).WithOne().HasForeignKey(x => x.SeniorId);
        });
        modelBuilder.Entity<TblSenior1>(e =>
        {
            e.HasKey(x => x.SeniorId);
            e.HasOne(x => x.Bild).WithMany().HasForeignKey(x => x.BildId);
        });
        modelBuilder.Entity<TblSenior2>(e =>
        {
            e.HasKey(x => x.Senior2Id);
            // Rows the code adds without these dates take the table's defaults (entry time, open end).
            e.Property(x => x.BisDatum).HasDefaultValueSql("'2077-12-31'");
            // Filled by the database on insert when the code leaves it unset.
            e.Property(x => x.EintragAm).HasDefaultValueSql("localtimestamp");
        });
        modelBuilder.Entity<TblSeniorAbwesenheit>(e =>
        {
            e.HasKey(x => x.AbwesenheitId);
            e.HasOne(x => x.Pfleger).WithMany().HasForeignKey(x => x.PflegerId);
        });
        modelBuilder.Entity<TblSeniorBelegung>(e =>
        {
            e.HasKey(x => x.BelegungId);
            e.HasOne(x => x.Pfleger).WithMany().HasForeignKey(x => x.PflegerId);
            // The foreign key column is named Zimmer, so the navigation is named ZimmerNavigation.
            e.HasOne(x => x.ZimmerNavigation).WithMany(x => x.TblSeniorBelegungs).HasForeignKey(x => x.Zimmer);
        });
        modelBuilder.Entity<TblSeniorBezugspersonen>(e =>
        {
            e.HasKey(x => x.BezugId);
            e.HasOne(x => x.Bperson).WithMany().HasForeignKey(x => x.BpersonId);
            e.HasOne(x => x.Senior).WithMany().HasForeignKey(x => x.SeniorId);
        });
        modelBuilder.Entity<TblSeniorGruppe>(e => e.HasKey(x => new { x.SeniorId, x.GruppeSeniorId }));
        modelBuilder.Entity<TblSeniorGruppeZr>(e =>
        {
            ShadowIdentityKey(e, "SeniorGruppeZrid");
            // The key is the shadow SeniorGruppeZrid, and the link to TblGruppeSeniorZr uses a
            // second shadow property, GruppeSeniorZrid.
            e.HasOne(x => x.GruppeSeniorZr).WithMany().HasForeignKey("GruppeSeniorZrid");
        });
        modelBuilder.Entity<TblSeniorPflegeStufe>(e =>
        {
            e.HasKey(x => x.SeniorPflegeStufeId);
            e.HasOne(x => x.PflegeStufe).WithMany().HasForeignKey(x => x.PflegeStufeId);
            e.HasOne(x => x.Pfleger).WithMany().HasForeignKey(x => x.PflegerId);
            e.HasOne(x => x.EintragVonNavigation).WithMany().HasForeignKey(x => x.EintragVon);
            e.HasMany(x => x.TblSeniorPflegeStufeDetails).WithOne().HasForeignKey(x => x.SeniorPflegeStufeId);
        });
        modelBuilder.Entity<TblSeniorPflegeStufeDetail>(e =>
        {
            ShadowIdentityKey(e, "SeniorPflegeStufeDetailId");
            e.HasOne(x => x.PflegeStufePunkt).WithMany().HasForeignKey(x => x.PflegeStufePunktId);
        });
        modelBuilder.Entity<TblStation>(e => e.HasKey(x => x.Station));
        modelBuilder.Entity<TblTeam>(e => e.HasKey(x => x.TeamId));
        modelBuilder.Entity<TblVersicherung>(e => ShadowIdentityKey(e, "VersicherungId"));
        modelBuilder.Entity<TblVodamepLog>(e =>
        {
            ShadowIdentityKey(e, "VodamepLogId");
            // Insert time from the database when the code leaves Zeitpunkt unset.
            e.Property(x => x.Zeitpunkt).HasDefaultValueSql("localtimestamp");
        });
        modelBuilder.Entity<TblZimmer>(e =>
        {
            e.HasKey(x => x.Zimmer);
            e.HasOne(x => x.StationNavigation).WithMany(x => x.TblZimmers).HasForeignKey(x => x.Station);
        });

        // Must stay last, so that every entity and every shadow property declared above gets
        // renamed and retyped.
        ApplyPostgresNames(modelBuilder);
    }

    /// <summary>
    /// Adds an int shadow property, lets the database assign it on insert, and makes it the key.
    /// After SaveChanges the value can be read only through the entry.
    /// </summary>
    private static void ShadowIdentityKey<T>(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder<T> e, string name) where T : class
    {
        e.Property<int>(name).ValueGeneratedOnAdd();
        e.HasKey(name);
    }

    /// <summary>Table = entity class name, column = property name, both with ASCII letters lower-cased
    /// (what PostgreSQL makes of the unquoted SQL Server names in the schema scripts and the code's SQL).
    /// Dates are <c>timestamp without time zone</c>; SQL Server bit columns are smallint 0/1.</summary>
    private static void ApplyPostgresNames(ModelBuilder modelBuilder)
    {
        // GetProperties includes shadow properties, so those columns are renamed too.
        foreach (var entity in modelBuilder.Model.GetEntityTypes())
        {
            // Example: TblSeniorPflegeStufeDetail becomes table tblseniorpflegestufedetail.
            entity.SetTableName(LowerAscii(entity.ClrType.Name));
            foreach (var property in entity.GetProperties())
            {
                // Example: PflegeStufeId becomes column pflegestufeid.
                property.SetColumnName(LowerAscii(property.Name));
                // Unwraps Nullable<T> so that DateTime? and bool? get the same column type as
                // DateTime and bool.
                Type type = Nullable.GetUnderlyingType(property.ClrType) ?? property.ClrType;
                if (type == typeof(DateTime))
                    property.SetColumnType("timestamp without time zone");
                else if (type == typeof(bool))
                {
                    property.SetColumnType("smallint");
                    // true is stored as 1 and false as 0. With any other stored value, reading the
                    // property may not give back what the database holds.
                    property.SetValueConverter(new BoolToZeroOneConverter<short>());
                }
            }
        }
    }

    /// <summary>
    /// Lower-cases A to Z only, by adding 32 to the char code. Other letters, such as ä, pass
    /// unchanged: TblBezugspersonKostenträgerInfo becomes tblbezugspersonkostenträgerinfo. A null
    /// name throws.
    /// </summary>
    public static string LowerAscii(string name)
    {
        var sb = new StringBuilder(name.Length);
        foreach (char c in name)
            sb.Append(c is >= 'A' and <= 'Z' ? (char)(c + 32) : c);
        return sb.ToString();
    }
}
