-- KantarWinService database (T-SQL): the tables and columns the program reads and writes, and the
-- procedures its DBA jobs execute. Run once on an empty database, e.g. `sqlcmd -d KANTAR -i kantar.sql`
-- (or the SQL stand-in: `SqlServer.dll run --data DIR --db KANTAR --file sql/kantar.sql`).
CREATE TABLE dbo.KNT_CIKIS (
    ANAH decimal(18,0) IDENTITY(1,1) PRIMARY KEY,
    MAK nvarchar(250) DEFAULT '',
    PLK nvarchar(250) DEFAULT '',
    TAR1 datetime DEFAULT GETDATE(),
    SAAT1 nvarchar(250) DEFAULT '',
    TAR2 datetime DEFAULT GETDATE(),
    SAAT2 nvarchar(250) DEFAULT '',
    CINS nvarchar(250) DEFAULT '',
    MUS nvarchar(250) DEFAULT '',
    ACK nvarchar(250) DEFAULT '',
    GEL nvarchar(250) DEFAULT '',
    GIT nvarchar(250) DEFAULT '',
    KODU nvarchar(250) DEFAULT '',
    RUT nvarchar(250) DEFAULT '',
    KASA nvarchar(250) DEFAULT '',
    TART1 decimal(18,2) DEFAULT 0,
    TART2 decimal(18,2) DEFAULT 0,
    NET decimal(18,2) DEFAULT 0,
    UCRET decimal(18,2) DEFAULT 0,
    KULLANICIREF nvarchar(250) DEFAULT '',
    GIRANAH decimal(18,0) DEFAULT 0,
    TURU nvarchar(250) DEFAULT '',
    GIRREF nvarchar(250) DEFAULT '',
    HES smallint DEFAULT 0,
    ACK1 nvarchar(250) DEFAULT '',
    ACK2 nvarchar(250) DEFAULT '',
    ACK3 nvarchar(250) DEFAULT '',
    ACK4 nvarchar(250) DEFAULT '',
    ACK5 nvarchar(250) DEFAULT '',
    TART3 decimal(18,2) DEFAULT 0,
    TART4 decimal(18,2) DEFAULT 0,
    NET2 decimal(18,2) DEFAULT 0,
    EKARAC real DEFAULT 0,
    STKREF int DEFAULT 0,
    FIRREF int DEFAULT 0,
    ORAN real DEFAULT 0,
    TRH1 datetime DEFAULT GETDATE(),
    TRH2 datetime DEFAULT GETDATE(),
    FIRESIZTOP real DEFAULT 0,
    FIRETOP real DEFAULT 0,
    KDV real DEFAULT 0,
    KDVTOP real DEFAULT 0,
    TOPLAMTUTAR real DEFAULT 0,
    BRFIAT real DEFAULT 0,
    DIS1 real DEFAULT 0,
    PLKDORSE nvarchar(250) DEFAULT '',
    VERM_ORAN real DEFAULT 0,
    VERM_TRH datetime DEFAULT GETDATE(),
    VERM_KAPS real DEFAULT 0,
    VERM_SAAT nvarchar(250) DEFAULT '',
    VERM_DK int DEFAULT 0,
    REFOK tinyint DEFAULT 0,
    PCADI1 nvarchar(250) DEFAULT '',
    PCADI2 nvarchar(250) DEFAULT '',
    PCIP1 nvarchar(250) DEFAULT '',
    PCIP2 nvarchar(250) DEFAULT '',
    KASAADETINUM real DEFAULT 0,
    BASAR real DEFAULT 0,
    ISTIHAP real DEFAULT 0,
    KODU1 nvarchar(250) DEFAULT '',
    KODU2 nvarchar(250) DEFAULT '',
    KODU3 nvarchar(250) DEFAULT '',
    KODU4 nvarchar(250) DEFAULT '',
    KODU5 nvarchar(250) DEFAULT '',
    KODU6 nvarchar(250) DEFAULT '',
    KODU7 nvarchar(250) DEFAULT '',
    ACK6 nvarchar(250) DEFAULT '',
    ACK7 nvarchar(250) DEFAULT '',
    VADETRH1 datetime DEFAULT GETDATE(),
    ALIS real DEFAULT 0,
    SATIS real DEFAULT 0,
    NAKBEDEL real DEFAULT 0,
    VADETRH2 datetime DEFAULT GETDATE(),
    DURUM int DEFAULT 0,
    FIILKG real DEFAULT 0,
    FIILKGNET real DEFAULT 0,
    DEPOTRH datetime DEFAULT GETDATE(),
    DEPOACK nvarchar(250) DEFAULT '',
    ONAYLAYAN nvarchar(250) DEFAULT '',
    ONAYTRH datetime DEFAULT GETDATE(),
    DEPOKISI nvarchar(250) DEFAULT '',
    ONAYACK nvarchar(250) DEFAULT '',
    NAKTUT real DEFAULT 0,
    NAKKDV real DEFAULT 0,
    NAKTOP real DEFAULT 0,
    SIPARISREF int DEFAULT 0,
    SIPARISLINEREF int DEFAULT 0,
    FISREF int DEFAULT 0,
    LOGICALREF int DEFAULT 0,
    FISLINEREF int DEFAULT 0,
    PERON_GIRISTRH datetime DEFAULT GETDATE(),
    PERON_CIKISTRH datetime DEFAULT GETDATE(),
    KG1MESAJ nvarchar(250) DEFAULT '',
    KG2MESAJ nvarchar(250) DEFAULT '',
    ACK8 nvarchar(250) DEFAULT '',
    ACK9 nvarchar(250) DEFAULT '',
    MAKBUZYAZADET int DEFAULT 0,
    ACK10 nvarchar(250) DEFAULT '',
    ACK11 nvarchar(250) DEFAULT '',
    ACK12 nvarchar(250) DEFAULT '',
    ACK13 nvarchar(250) DEFAULT '',
    ACK14 nvarchar(250) DEFAULT '',
    ACK15 nvarchar(250) DEFAULT '',
    CCODE1 nvarchar(250) DEFAULT '',
    CCODE2 nvarchar(250) DEFAULT '',
    CCODE3 nvarchar(250) DEFAULT '',
    CCODE4 nvarchar(250) DEFAULT '',
    CCODE5 nvarchar(250) DEFAULT '',
    GUID nvarchar(250) DEFAULT '',
    EIRSALIYE_NO nvarchar(250) DEFAULT '',
    ACK16 nvarchar(250) DEFAULT '',
    ACK17 nvarchar(250) DEFAULT '',
    ACK18 nvarchar(250) DEFAULT '',
    ACK19 nvarchar(250) DEFAULT '',
    ACK20 nvarchar(250) DEFAULT '',
    PARENT_ID int DEFAULT 0
)
GO
CREATE TABLE dbo.KNT_BASF (
    ANAH int IDENTITY(1,1) PRIMARY KEY,
    KODU nvarchar(250) DEFAULT '',
    ADI nvarchar(250) DEFAULT '',
    YETKI nvarchar(250) DEFAULT '',
    BASMAK decimal(18,2) DEFAULT 0,
    BITMAK decimal(18,2) DEFAULT 0,
    GIR decimal(18,2) DEFAULT 0,
    CIK decimal(18,2) DEFAULT 0,
    SAB decimal(18,2) DEFAULT 0,
    GIRSIL decimal(18,2) DEFAULT 0,
    GIRDEG decimal(18,2) DEFAULT 0,
    CIKSIL decimal(18,2) DEFAULT 0,
    CIKDEG decimal(18,2) DEFAULT 0,
    SABSIL decimal(18,2) DEFAULT 0,
    SABDEG decimal(18,2) DEFAULT 0,
    TOPLAM decimal(18,2) DEFAULT 0,
    DEVIR decimal(18,2) DEFAULT 0,
    DEVREDEN decimal(18,2) DEFAULT 0,
    GERIAL decimal(18,2) DEFAULT 0,
    SILMEYAP bit DEFAULT 0,
    DEGISYAP bit DEFAULT 0,
    RAPORYAP bit DEFAULT 0,
    GOSDOSYA bit DEFAULT 0,
    GOSKONTROL bit DEFAULT 0,
    GOSAYAR bit DEFAULT 0,
    GOSVERI bit DEFAULT 0,
    GOSMAKBUZ bit DEFAULT 0,
    PLAKDEG bit DEFAULT 0,
    DELETED bit DEFAULT 0,
    ADISOYAD nvarchar(250) DEFAULT '',
    PERONDURUM bit DEFAULT 0,
    SICILNO nvarchar(250) DEFAULT '',
    WEB smallint DEFAULT 0,
    BAKANLIK smallint DEFAULT 0,
    PERON_MODUL int DEFAULT 0,
    PERON_YETKI int DEFAULT 0,
    BUTCE_FIRMA int DEFAULT 0,
    FIRMAKODU int DEFAULT 0,
    USERFIRMA int DEFAULT 0,
    USERROLL int DEFAULT 0
)
GO
CREATE TABLE dbo.KNT_STOK (
    ANAH int IDENTITY(1,1) PRIMARY KEY,
    KOD nvarchar(250) DEFAULT '',
    ACK nvarchar(250) DEFAULT '',
    FIYAT decimal(18,2) DEFAULT 0,
    BIRIM nvarchar(250) DEFAULT '',
    REF int DEFAULT 0,
    BARKOD1 nvarchar(250) DEFAULT '',
    BARKOD2 nvarchar(250) DEFAULT '',
    BARKOD3 nvarchar(250) DEFAULT '',
    SOZLEME_TARIHI datetime DEFAULT GETDATE(),
    FIRMNAME nvarchar(250) DEFAULT '',
    ACK1 nvarchar(250) DEFAULT '',
    ACK2 nvarchar(250) DEFAULT ''
)
GO
CREATE TABLE dbo.KNT_FIRMA (
    ANAH int IDENTITY(1,1) PRIMARY KEY,
    KOD nvarchar(250) DEFAULT '',
    ACK nvarchar(250) DEFAULT '',
    ADR1 nvarchar(250) DEFAULT '',
    ADR2 nvarchar(250) DEFAULT '',
    VERGINO nvarchar(250) DEFAULT '',
    VERGIDAIRE nvarchar(250) DEFAULT '',
    ILGILI nvarchar(250) DEFAULT '',
    REF nvarchar(250) DEFAULT '',
    KARALISTE bit DEFAULT 0,
    SOZLEME_TARIHI datetime DEFAULT GETDATE(),
    KULLANIMDA int DEFAULT 0,
    EPOSTA nvarchar(250) DEFAULT '',
    IL nvarchar(250) DEFAULT '',
    ILCE nvarchar(250) DEFAULT '',
    SEMT nvarchar(250) DEFAULT '',
    TEL nvarchar(250) DEFAULT '',
    TIP nvarchar(250) DEFAULT '',
    TOPLAM_UCRET decimal(18,2) DEFAULT 0,
    FIRMNAME nvarchar(250) DEFAULT '',
    ACK1 nvarchar(250) DEFAULT '',
    ACK2 nvarchar(250) DEFAULT ''
)
GO
CREATE TABLE dbo.KNT_KOD (
    REF decimal(18,0) DEFAULT 0,
    GRUP smallint DEFAULT 0,
    ACK nvarchar(250) DEFAULT '',
    UCRET decimal(18,2) DEFAULT 0,
    ANAH int IDENTITY(1,1) PRIMARY KEY,
    KODU nvarchar(250) DEFAULT '',
    OZELKOD1 nvarchar(250) DEFAULT '',
    PARA1 real DEFAULT 0,
    OZELKOD2 nvarchar(250) DEFAULT '',
    OZELKOD3 nvarchar(250) DEFAULT '',
    PARA2 decimal(18,2) DEFAULT 0,
    PARA3 decimal(18,2) DEFAULT 0,
    GUIDSTR nvarchar(250) DEFAULT ''
)
GO
CREATE TABLE dbo.KNT_PARAMS (
    id int IDENTITY(1,1) PRIMARY KEY,
    tarih datetime DEFAULT GETDATE(),
    grup nvarchar(250) DEFAULT '',
    ack1 nvarchar(250) DEFAULT '',
    ack2 nvarchar(250) DEFAULT '',
    ack3 nvarchar(250) DEFAULT '',
    ack4 nvarchar(250) DEFAULT '',
    ack5 nvarchar(250) DEFAULT '',
    durum int DEFAULT 0,
    serial_id nvarchar(250) DEFAULT ''
)
GO
CREATE TABLE dbo.KNT_LOGO_HATA_LOG (
    ANAH int IDENTITY(1,1) PRIMARY KEY,
    CIKIS_ANAH int DEFAULT 0,
    HATA nvarchar(max) DEFAULT '',
    JSN nvarchar(max) DEFAULT '',
    TARIH datetime DEFAULT GETDATE()
)
GO
CREATE TABLE dbo.KNT_DBA_PDF (
    REF int IDENTITY(1,1) PRIMARY KEY,
    PLK nvarchar(250) DEFAULT '',
    TARIH datetime DEFAULT GETDATE(),
    ANAH int DEFAULT 0,
    PDF varbinary(max) NULL,
    BELGE_NO nvarchar(250) DEFAULT '',
    UHDB_ID nvarchar(250) DEFAULT '',
    HATA_KOD nvarchar(250) DEFAULT '',
    HATA_ACIKLAMA nvarchar(250) DEFAULT '',
    RAPOR_HATA_KOD nvarchar(250) DEFAULT '',
    RAPOR_HATA_ACIKLAMA nvarchar(250) DEFAULT ''
)
GO
CREATE TABLE dbo.KNT_eMakeDispatch (
    id int IDENTITY(1,1) PRIMARY KEY,
    tarih datetime DEFAULT GETDATE(),
    gonderici_vergi_numarasi nvarchar(250) DEFAULT '',
    eirsaliye_numarasi nvarchar(250) DEFAULT '',
    eirsaliye_uuid nvarchar(250) DEFAULT '',
    musteri_adi nvarchar(250) DEFAULT '',
    musteri_vergi_numarasi nvarchar(250) DEFAULT '',
    musteri_eposta nvarchar(250) DEFAULT '',
    musteri_vergi_dairesi nvarchar(250) DEFAULT '',
    musteri_adres1 nvarchar(250) DEFAULT '',
    musteri_adres2 nvarchar(250) DEFAULT '',
    musteri_semt nvarchar(250) DEFAULT '',
    musteri_postakodu nvarchar(250) DEFAULT '',
    musteri_kent nvarchar(250) DEFAULT '',
    musteri_sokak nvarchar(250) DEFAULT '',
    sevk_yeri_adi nvarchar(250) DEFAULT '',
    sevk_yeri_adres1 nvarchar(250) DEFAULT '',
    sevk_yeri_adres2 nvarchar(250) DEFAULT '',
    sevk_yeri_ilce nvarchar(250) DEFAULT '',
    sevk_yeri_postakodu nvarchar(250) DEFAULT '',
    sevk_yeri_il nvarchar(250) DEFAULT '',
    sevk_tarihi datetime DEFAULT GETDATE(),
    uretim_yeri_adi nvarchar(250) DEFAULT '',
    uretim_yeri_adres1 nvarchar(250) DEFAULT '',
    uretim_yeri_adres2 nvarchar(250) DEFAULT '',
    uretim_yeri_ilce nvarchar(250) DEFAULT '',
    uretim_yeri_il nvarchar(250) DEFAULT '',
    urun_kodu nvarchar(250) DEFAULT '',
    urun_adi nvarchar(250) DEFAULT '',
    miktar decimal(18,2) DEFAULT 0,
    birim nvarchar(250) DEFAULT '',
    tasimayi_yapan_arac smallint DEFAULT 0,
    transmikser_plaka nvarchar(250) DEFAULT '',
    transmikser_sofor_adi nvarchar(250) DEFAULT '',
    transmikser_sofor_tckn nvarchar(250) DEFAULT '',
    nakliyeci_firma_adi nvarchar(250) DEFAULT '',
    nakliyeci_firma_vergi_numarasi nvarchar(250) DEFAULT '',
    operator_adi nvarchar(250) DEFAULT '',
    aciklama_1 nvarchar(250) DEFAULT '',
    aciklama_2 nvarchar(250) DEFAULT '',
    aciklama_3 nvarchar(250) DEFAULT '',
    numune_qr_code nvarchar(max) DEFAULT '',
    irsaliye_ek_bilgiler nvarchar(max) DEFAULT '',
    dosyadi nvarchar(250) DEFAULT '',
    vekon_kayit_id decimal(18,0) DEFAULT 0,
    cikis_anah decimal(18,0) DEFAULT 0,
    makbuzno nvarchar(250) DEFAULT ''
)
GO
CREATE TABLE dbo.KNT_UDHB_YONTEM_TUR_KOD (
    ANAH int IDENTITY(1,1) PRIMARY KEY,
    KODU nvarchar(250) DEFAULT '',
    ACIKLAMA nvarchar(max) DEFAULT '',
    DURUM smallint DEFAULT 0,
    TARIH datetime DEFAULT GETDATE()
)
GO
CREATE TABLE dbo.KNT_UDHB_KANTAR_LISTESI (
    ANAH int IDENTITY(1,1) PRIMARY KEY,
    ADRES nvarchar(max) DEFAULT '',
    ADRES_ILCE nvarchar(250) DEFAULT '',
    ADRES_IL nvarchar(250) DEFAULT '',
    FIRMA_TURU nvarchar(250) DEFAULT '',
    FIRMA_UNVAN nvarchar(250) DEFAULT '',
    KANTAR_DURUM nvarchar(250) DEFAULT '',
    KANTAR_NO nvarchar(250) DEFAULT '',
    KANTAR_SERINO nvarchar(250) DEFAULT '',
    KAPASITE nvarchar(250) DEFAULT '',
    YETKI_BELGE_NO nvarchar(250) DEFAULT '',
    YETKI_BELGE_TURU nvarchar(250) DEFAULT '',
    VERGI_NO nvarchar(250) DEFAULT '',
    DURUM smallint DEFAULT 0,
    TARIH datetime DEFAULT GETDATE(),
    AKTIF smallint DEFAULT 0
)
GO
CREATE TABLE dbo.KNT_UDHB_YETKILISTESI (
    ANAH int IDENTITY(1,1) PRIMARY KEY,
    UNVAN nvarchar(250) DEFAULT '',
    VERGI_NO nvarchar(250) DEFAULT '',
    FIRMA_ID decimal(18,0) DEFAULT 0,
    BELGE_NO nvarchar(250) DEFAULT '',
    BELGE_DURUM nvarchar(250) DEFAULT '',
    BELGE_TURU nvarchar(250) DEFAULT '',
    GECERLILIK_TARIH nvarchar(250) DEFAULT '',
    VERILDIGI_TARIH nvarchar(250) DEFAULT '',
    DURUM smallint DEFAULT 0,
    TARIH datetime DEFAULT GETDATE()
)
GO
CREATE TABLE dbo.KNT_UDHB_LIMANSORGU (
    ANAH int IDENTITY(1,1) PRIMARY KEY,
    LIMAN_ID decimal(18,0) DEFAULT 0,
    KISA_UNVAN nvarchar(250) DEFAULT '',
    LIMANID_STATUS smallint DEFAULT 0,
    UNVAN nvarchar(250) DEFAULT '',
    VERGI_NO nvarchar(250) DEFAULT '',
    ACK nvarchar(250) DEFAULT '',
    DURUM smallint DEFAULT 0,
    TARIH datetime DEFAULT GETDATE()
)
GO
CREATE TABLE dbo.KNT_UDHB_TAHAKKUK (
    ANAH int IDENTITY(1,1) PRIMARY KEY,
    YIL int DEFAULT 0,
    AY int DEFAULT 0,
    BELGE_ADETI int DEFAULT 0,
    FIRMA_ID nvarchar(250) DEFAULT '',
    ODEME_BASLANGIC_TARIH datetime DEFAULT GETDATE(),
    ODEME_BITIS_TARIH datetime DEFAULT GETDATE(),
    ODEME_DURUM nvarchar(250) DEFAULT '',
    ODEME_NO nvarchar(250) DEFAULT '',
    TOPLAM_TUTAR decimal(18,2) DEFAULT 0,
    DONEM int DEFAULT 0,
    DURUM smallint DEFAULT 0,
    TARIH datetime DEFAULT GETDATE()
)
GO
CREATE TABLE dbo.KNT_UDHB_BILDIRIM_OZET (
    ANAH int IDENTITY(1,1) PRIMARY KEY,
    GECERLI_DBA_SAYI int DEFAULT 0,
    IPTAL_DBA_SAYI int DEFAULT 0,
    KANTAR_NO nvarchar(250) DEFAULT '',
    OPERATOR_NO nvarchar(250) DEFAULT '',
    TARTIM_TARIH datetime DEFAULT GETDATE(),
    DURUM smallint DEFAULT 0,
    TARIH datetime DEFAULT GETDATE()
)
GO
CREATE TABLE dbo.KNT_UDHB_MAKBUZBELGE (
    ANAH int IDENTITY(1,1) PRIMARY KEY,
    ARAC1BOSAGIRLIK decimal(18,2) DEFAULT 0,
    ARAC1PLAKA nvarchar(250) DEFAULT '',
    ARAC2BOSAGIRLIK decimal(18,2) DEFAULT 0,
    ARAC2PLAKA nvarchar(250) DEFAULT '',
    BELGE_NO nvarchar(250) DEFAULT '',
    DBA_DURUM nvarchar(250) DEFAULT '',
    FIRMA_ID nvarchar(250) DEFAULT '',
    GIDECEGI_LIMAN_ID decimal(18,0) DEFAULT 0,
    KANTAR_NO nvarchar(250) DEFAULT '',
    KONTEYNER_DARA decimal(18,2) DEFAULT 0,
    KONTEYNER_NO nvarchar(250) DEFAULT '',
    KONTEYNER_PAYLOAD decimal(18,2) DEFAULT 0,
    OLCUM_SONUC_ID int DEFAULT 0,
    OLCUM_SONUCU decimal(18,2) DEFAULT 0,
    OPR_ADI_SOYADI nvarchar(250) DEFAULT '',
    OPR_NO nvarchar(250) DEFAULT '',
    OPR_TC nvarchar(250) DEFAULT '',
    CIKIS_SAAT nvarchar(250) DEFAULT '',
    CIKIS_TARIHI datetime DEFAULT GETDATE(),
    TURU nvarchar(250) DEFAULT '',
    YUKLETEN_UNVAN nvarchar(250) DEFAULT '',
    YUKLETEN_VERGI_NO nvarchar(250) DEFAULT '',
    DURUM smallint DEFAULT 0,
    TARIH datetime DEFAULT GETDATE()
)
GO
CREATE TABLE dbo.quaberenArac (
    id decimal(18,0) IDENTITY(1,1) PRIMARY KEY,
    anah decimal(18,0) DEFAULT 0,
    plk nvarchar(250) DEFAULT '',
    mak nvarchar(250) DEFAULT '',
    trh1 datetime DEFAULT GETDATE(),
    trh2 datetime DEFAULT GETDATE(),
    mus nvarchar(250) DEFAULT '',
    cins nvarchar(250) DEFAULT '',
    kasa nvarchar(250) DEFAULT '',
    rut nvarchar(250) DEFAULT '',
    gel nvarchar(250) DEFAULT '',
    git nvarchar(250) DEFAULT '',
    kodu nvarchar(250) DEFAULT '',
    ack nvarchar(250) DEFAULT '',
    ack1 nvarchar(250) DEFAULT '',
    ack2 nvarchar(250) DEFAULT '',
    ack3 nvarchar(250) DEFAULT '',
    ack4 nvarchar(250) DEFAULT '',
    kodmus nvarchar(250) DEFAULT '',
    kodcins nvarchar(250) DEFAULT '',
    kodkasa nvarchar(250) DEFAULT '',
    kodrut nvarchar(250) DEFAULT '',
    kodgel nvarchar(250) DEFAULT '',
    kodgit nvarchar(250) DEFAULT '',
    kodack nvarchar(250) DEFAULT '',
    kg1 decimal(18,2) DEFAULT 0,
    kg2 decimal(18,2) DEFAULT 0,
    net decimal(18,2) DEFAULT 0,
    tipi nvarchar(250) DEFAULT '',
    diskg decimal(18,2) DEFAULT 0,
    dorse nvarchar(250) DEFAULT '',
    guidstr nvarchar(250) DEFAULT '',
    durum smallint DEFAULT 0
)
GO
CREATE TABLE dbo.quaberenBaslik (
    id decimal(18,0) IDENTITY(1,1) PRIMARY KEY,
    anah nvarchar(250) DEFAULT '',
    plk nvarchar(250) DEFAULT '',
    mak nvarchar(250) DEFAULT '',
    trh1 nvarchar(250) DEFAULT '',
    trh2 nvarchar(250) DEFAULT '',
    mus nvarchar(250) DEFAULT '',
    cins nvarchar(250) DEFAULT '',
    kasa nvarchar(250) DEFAULT '',
    rut nvarchar(250) DEFAULT '',
    gel nvarchar(250) DEFAULT '',
    git nvarchar(250) DEFAULT '',
    kodu nvarchar(250) DEFAULT '',
    ack nvarchar(250) DEFAULT '',
    ack1 nvarchar(250) DEFAULT '',
    ack2 nvarchar(250) DEFAULT '',
    ack3 nvarchar(250) DEFAULT '',
    ack4 nvarchar(250) DEFAULT '',
    kodmus nvarchar(250) DEFAULT '',
    kodcins nvarchar(250) DEFAULT '',
    kodkasa nvarchar(250) DEFAULT '',
    kodrut nvarchar(250) DEFAULT '',
    kodgel nvarchar(250) DEFAULT '',
    kodgit nvarchar(250) DEFAULT '',
    kodack nvarchar(250) DEFAULT '',
    kg1 nvarchar(250) DEFAULT '',
    kg2 nvarchar(250) DEFAULT '',
    net nvarchar(250) DEFAULT '',
    diskg nvarchar(250) DEFAULT '',
    dorse nvarchar(250) DEFAULT ''
)
GO
CREATE TABLE dbo.quaberenBayi (
    id decimal(18,0) IDENTITY(1,1) PRIMARY KEY,
    bayiref decimal(18,0) DEFAULT 0,
    ack1 nvarchar(250) DEFAULT '',
    ack2 nvarchar(250) DEFAULT '',
    logo nvarchar(250) DEFAULT '',
    tarih nvarchar(250) DEFAULT '',
    username nvarchar(250) DEFAULT '',
    password nvarchar(250) DEFAULT '',
    durum smallint DEFAULT 0
)
GO
CREATE TABLE dbo.quaberenClient (
    id decimal(18,0) IDENTITY(1,1) PRIMARY KEY,
    serial_id nvarchar(250) DEFAULT '',
    tarih datetime DEFAULT GETDATE(),
    bitis_tarih datetime DEFAULT GETDATE(),
    ack1 nvarchar(250) DEFAULT '',
    ack2 nvarchar(250) DEFAULT '',
    sqlversion nvarchar(250) DEFAULT '',
    username nvarchar(250) DEFAULT '',
    password nvarchar(250) DEFAULT '',
    durum smallint DEFAULT 0,
    paket_yili int DEFAULT 0
)
GO
CREATE TABLE dbo.quaberenDosya (
    id decimal(18,0) IDENTITY(1,1) PRIMARY KEY,
    tarih datetime DEFAULT GETDATE(),
    tipi smallint DEFAULT 0,
    dosya_tipi nvarchar(250) DEFAULT '',
    guidstr nvarchar(250) DEFAULT '',
    base64 nvarchar(max) DEFAULT '',
    durum smallint DEFAULT 0
)
GO
CREATE TABLE dbo.quaberenEmirler (
    id decimal(18,0) IDENTITY(1,1) PRIMARY KEY,
    firma_guidstr nvarchar(250) DEFAULT '',
    serial_id nvarchar(250) DEFAULT '',
    tarih datetime DEFAULT GETDATE(),
    guidstr nvarchar(250) DEFAULT '',
    durum smallint DEFAULT 0,
    tipi smallint DEFAULT 0,
    method nvarchar(250) DEFAULT '',
    ack1 nvarchar(250) DEFAULT '',
    ack2 nvarchar(250) DEFAULT ''
)
GO
CREATE TABLE dbo.quaberenFirma (
    id decimal(18,0) IDENTITY(1,1) PRIMARY KEY,
    guidstr nvarchar(250) DEFAULT '',
    bayiref decimal(18,0) DEFAULT 0,
    ack1 nvarchar(250) DEFAULT '',
    ack2 nvarchar(250) DEFAULT '',
    ack3 nvarchar(250) DEFAULT '',
    username nvarchar(250) DEFAULT '',
    password nvarchar(250) DEFAULT '',
    mobil_accept int DEFAULT 0
)
GO
CREATE TABLE dbo.quaberenKg (
    id decimal(18,0) IDENTITY(1,1) PRIMARY KEY,
    tarih datetime DEFAULT GETDATE(),
    kg decimal(18,2) DEFAULT 0,
    guidstr nvarchar(250) DEFAULT ''
)
GO
CREATE TABLE dbo.quaberenKod (
    id decimal(18,0) IDENTITY(1,1) PRIMARY KEY,
    grup smallint DEFAULT 0,
    kod nvarchar(250) DEFAULT '',
    ack nvarchar(250) DEFAULT '',
    kantar_ref decimal(18,0) DEFAULT 0,
    anah int DEFAULT 0,
    guidstr nvarchar(250) DEFAULT '',
    durum int DEFAULT 0
)
GO
CREATE TABLE dbo.quaberenTarife (
    id decimal(18,0) IDENTITY(1,1) PRIMARY KEY,
    tipi smallint DEFAULT 0,
    tarife_yili int DEFAULT 0,
    ucret decimal(18,2) DEFAULT 0,
    ack1 nvarchar(250) DEFAULT '',
    ack2 nvarchar(250) DEFAULT '',
    durum smallint DEFAULT 0
)
GO
CREATE TABLE dbo.QUABEREN_SozlesmeHareket (
    id int IDENTITY(1,1) PRIMARY KEY,
    id_sozlesme int DEFAULT 0,
    sozno nvarchar(250) DEFAULT '',
    tarih datetime DEFAULT GETDATE(),
    cikis_anah int DEFAULT 0,
    plaka nvarchar(250) DEFAULT '',
    makbuz nvarchar(250) DEFAULT '',
    mus nvarchar(250) DEFAULT '',
    cins nvarchar(250) DEFAULT '',
    muskod nvarchar(250) DEFAULT '',
    cinskod nvarchar(250) DEFAULT '',
    musref int DEFAULT 0,
    cinsref int DEFAULT 0,
    netkg decimal(18,2) DEFAULT 0,
    netton decimal(18,3) DEFAULT 0,
    diskg decimal(18,2) DEFAULT 0,
    ucret decimal(18,2) DEFAULT 0,
    tutar decimal(18,2) DEFAULT 0,
    kdv decimal(18,2) DEFAULT 0,
    toplam decimal(18,2) DEFAULT 0,
    guid nvarchar(250) DEFAULT '',
    durum smallint DEFAULT 0
)
GO
-- Each procedure saves one row of a DBA look-up list, updating the row with the same key.
CREATE PROCEDURE dbo.UDHB_YontemTurKaydet @KODU nvarchar(50), @ACIKLAMA nvarchar(100), @DURUM smallint, @TARIH datetime
AS
BEGIN
    IF EXISTS (SELECT 1 FROM KNT_UDHB_YONTEM_TUR_KOD WHERE KODU = @KODU)
        UPDATE KNT_UDHB_YONTEM_TUR_KOD SET ACIKLAMA = @ACIKLAMA, DURUM = @DURUM, TARIH = @TARIH WHERE KODU = @KODU
    ELSE
        INSERT INTO KNT_UDHB_YONTEM_TUR_KOD (KODU, ACIKLAMA, DURUM, TARIH) VALUES (@KODU, @ACIKLAMA, @DURUM, @TARIH)
END
GO
CREATE PROCEDURE dbo.UDHB_KantarListeKaydet @ADRES nvarchar(250), @ADRES_ILCE nvarchar(150), @ADRES_IL nvarchar(150),
    @FIRMA_TURU nvarchar(100), @FIRMA_UNVAN nvarchar(250), @KANTAR_DURUM nvarchar(100), @KANTAR_NO nvarchar(100),
    @KANTAR_SERINO nvarchar(100), @KAPASITE nvarchar(50), @YETKI_BELGE_NO nvarchar(100), @YETKI_BELGE_TURU nvarchar(50),
    @VERGI_NO nvarchar(100), @DURUM smallint, @TARIH datetime
AS
BEGIN
    IF EXISTS (SELECT 1 FROM KNT_UDHB_KANTAR_LISTESI WHERE KANTAR_NO = @KANTAR_NO)
        UPDATE KNT_UDHB_KANTAR_LISTESI SET ADRES = @ADRES, ADRES_ILCE = @ADRES_ILCE, ADRES_IL = @ADRES_IL, FIRMA_TURU = @FIRMA_TURU,
            FIRMA_UNVAN = @FIRMA_UNVAN, KANTAR_DURUM = @KANTAR_DURUM, KANTAR_SERINO = @KANTAR_SERINO, KAPASITE = @KAPASITE,
            YETKI_BELGE_NO = @YETKI_BELGE_NO, YETKI_BELGE_TURU = @YETKI_BELGE_TURU, VERGI_NO = @VERGI_NO, DURUM = @DURUM, TARIH = @TARIH
        WHERE KANTAR_NO = @KANTAR_NO
    ELSE
        INSERT INTO KNT_UDHB_KANTAR_LISTESI (ADRES, ADRES_ILCE, ADRES_IL, FIRMA_TURU, FIRMA_UNVAN, KANTAR_DURUM, KANTAR_NO, KANTAR_SERINO,
            KAPASITE, YETKI_BELGE_NO, YETKI_BELGE_TURU, VERGI_NO, DURUM, TARIH)
        VALUES (@ADRES, @ADRES_ILCE, @ADRES_IL, @FIRMA_TURU, @FIRMA_UNVAN, @KANTAR_DURUM, @KANTAR_NO, @KANTAR_SERINO,
            @KAPASITE, @YETKI_BELGE_NO, @YETKI_BELGE_TURU, @VERGI_NO, @DURUM, @TARIH)
END
GO
CREATE PROCEDURE dbo.UDHB_YetkiListeKaydet @UNVAN nvarchar(250), @VERGI_NO nvarchar(100), @FIRMA_ID decimal(18,0), @BELGE_NO nvarchar(150),
    @BELGE_DURUM nvarchar(150), @BELGE_TURU nvarchar(50), @GECERLILIK_TARIH nvarchar(50), @VERILDIGI_TARIH nvarchar(50),
    @DURUM smallint, @TARIH datetime
AS
BEGIN
    IF EXISTS (SELECT 1 FROM KNT_UDHB_YETKILISTESI WHERE BELGE_NO = @BELGE_NO)
        UPDATE KNT_UDHB_YETKILISTESI SET UNVAN = @UNVAN, VERGI_NO = @VERGI_NO, FIRMA_ID = @FIRMA_ID, BELGE_DURUM = @BELGE_DURUM,
            BELGE_TURU = @BELGE_TURU, GECERLILIK_TARIH = @GECERLILIK_TARIH, VERILDIGI_TARIH = @VERILDIGI_TARIH, DURUM = @DURUM, TARIH = @TARIH
        WHERE BELGE_NO = @BELGE_NO
    ELSE
        INSERT INTO KNT_UDHB_YETKILISTESI (UNVAN, VERGI_NO, FIRMA_ID, BELGE_NO, BELGE_DURUM, BELGE_TURU, GECERLILIK_TARIH, VERILDIGI_TARIH, DURUM, TARIH)
        VALUES (@UNVAN, @VERGI_NO, @FIRMA_ID, @BELGE_NO, @BELGE_DURUM, @BELGE_TURU, @GECERLILIK_TARIH, @VERILDIGI_TARIH, @DURUM, @TARIH)
END
GO
CREATE PROCEDURE dbo.UDHB_TahakkukKaydet @YIL int, @AY int, @BELGE_ADETI int, @FIRMA_ID nvarchar(50), @ODEME_BASLANGIC_TARIH datetime,
    @ODEME_BITIS_TARIH datetime, @ODEME_DURUM nvarchar(150), @ODEME_NO nvarchar(50), @TOPLAM_TUTAR decimal(18,2), @DONEM int,
    @DURUM smallint, @TARIH datetime
AS
BEGIN
    IF EXISTS (SELECT 1 FROM KNT_UDHB_TAHAKKUK WHERE DONEM = @DONEM AND FIRMA_ID = @FIRMA_ID)
        UPDATE KNT_UDHB_TAHAKKUK SET YIL = @YIL, AY = @AY, BELGE_ADETI = @BELGE_ADETI, ODEME_BASLANGIC_TARIH = @ODEME_BASLANGIC_TARIH,
            ODEME_BITIS_TARIH = @ODEME_BITIS_TARIH, ODEME_DURUM = @ODEME_DURUM, ODEME_NO = @ODEME_NO, TOPLAM_TUTAR = @TOPLAM_TUTAR,
            DURUM = @DURUM, TARIH = @TARIH
        WHERE DONEM = @DONEM AND FIRMA_ID = @FIRMA_ID
    ELSE
        INSERT INTO KNT_UDHB_TAHAKKUK (YIL, AY, BELGE_ADETI, FIRMA_ID, ODEME_BASLANGIC_TARIH, ODEME_BITIS_TARIH, ODEME_DURUM, ODEME_NO,
            TOPLAM_TUTAR, DONEM, DURUM, TARIH)
        VALUES (@YIL, @AY, @BELGE_ADETI, @FIRMA_ID, @ODEME_BASLANGIC_TARIH, @ODEME_BITIS_TARIH, @ODEME_DURUM, @ODEME_NO,
            @TOPLAM_TUTAR, @DONEM, @DURUM, @TARIH)
END
GO
CREATE PROCEDURE dbo.UDHB_BildirimOzetKaydet @GECERLI_DBA_SAYI int, @IPTAL_DBA_SAYI int, @KANTAR_NO nvarchar(100), @OPERATOR_NO nvarchar(100),
    @TARTIM_TARIH datetime, @DURUM smallint, @TARIH datetime
AS
BEGIN
    IF EXISTS (SELECT 1 FROM KNT_UDHB_BILDIRIM_OZET WHERE KANTAR_NO = @KANTAR_NO AND OPERATOR_NO = @OPERATOR_NO AND TARTIM_TARIH = @TARTIM_TARIH)
        UPDATE KNT_UDHB_BILDIRIM_OZET SET GECERLI_DBA_SAYI = @GECERLI_DBA_SAYI, IPTAL_DBA_SAYI = @IPTAL_DBA_SAYI, DURUM = @DURUM, TARIH = @TARIH
        WHERE KANTAR_NO = @KANTAR_NO AND OPERATOR_NO = @OPERATOR_NO AND TARTIM_TARIH = @TARTIM_TARIH
    ELSE
        INSERT INTO KNT_UDHB_BILDIRIM_OZET (GECERLI_DBA_SAYI, IPTAL_DBA_SAYI, KANTAR_NO, OPERATOR_NO, TARTIM_TARIH, DURUM, TARIH)
        VALUES (@GECERLI_DBA_SAYI, @IPTAL_DBA_SAYI, @KANTAR_NO, @OPERATOR_NO, @TARTIM_TARIH, @DURUM, @TARIH)
END
GO
