-- Stand-in for SQL Server: sample company databases of the point-of-sale system, loaded by
-- stubs/SqlSunucu at start. Plain T-SQL; one statement ends with ';'. Two companies: A01 with two
-- branches (01 Merkez, 02 Sahil) and two years (2025, 2026), B02 with one branch and sales in one year
-- (its 2025 database holds no sales tables).
-- Sale lines, receipts and payments are hand-made so that every report's figures can be checked.

CREATE DATABASE MIKOM_RSP_A01;
USE MIKOM_RSP_A01;
CREATE TABLE dbo.AA_SUBELER (KOD nvarchar(10), ACIKLAMA nvarchar(50));
INSERT INTO AA_SUBELER VALUES ('01', N'Merkez'), ('02', N'Sahil');

CREATE DATABASE MIKOM_RSP_B02;
USE MIKOM_RSP_B02;
CREATE TABLE dbo.AA_SUBELER (KOD nvarchar(10), ACIKLAMA nvarchar(50));
INSERT INTO AA_SUBELER VALUES ('01', N'Çarşı');


-- ================= A01, 2026 =================
CREATE DATABASE MIKOM_RSP_A01_RESTORAN_2026;
USE MIKOM_RSP_A01_RESTORAN_2026;
CREATE TABLE dbo.BSR (ID int, TARIH datetime, STATU int);
CREATE TABLE dbo.FATFIS (ID int, FIS_NO int, IL_ID int, IL_TARIH datetime, FIS_TURU nvarchar(30), DELETED nvarchar(1), KAPANDI nvarchar(1),
    NET_TUTAR decimal(18, 2), SUBE_KODU nvarchar(10), KISI_SAYISI int, TOPLAM_INDIRIM decimal(18, 2), IKR_OR float, SATIS_TURU nvarchar(30),
    KAYDEDEN nvarchar(30), MASA int, SIL_SAATI nvarchar(8), SILEN nvarchar(30), BASLAMA_SAATI nvarchar(8), CARI_KOD nvarchar(20));
CREATE TABLE dbo.FATHAR (ID int, FIS_NO int, IL_ID int, IL_TARIH datetime, FIS_TURU nvarchar(30), DELETED nvarchar(1), STOK_KOD nvarchar(20),
    ACIKLAMA nvarchar(50), F_GRUP nvarchar(30), ADET float, BIRIM_ADET float, DOVIZ_TUTARI decimal(18, 2), F_DURUM int, KAYDEDEN nvarchar(30),
    KAY_SAATI nvarchar(8), DUZELTEN nvarchar(30), DUZ_SAATI nvarchar(8), KDV_SEKLI nvarchar(10), KDV_ORANI float, SIPARIS_SAY int, PERSONEL_KOD nvarchar(10));
CREATE TABLE dbo.FATODEME (ID int, DETID int, FIS_TURU nvarchar(30), ODEME_TURU nvarchar(30), HESAP_TURU nvarchar(30), GER_TUTAR decimal(18, 2),
    DELETED nvarchar(1), IL_TARIH datetime, SUBE_KODU nvarchar(10), HESAP_TR nvarchar(20), HESAP_KODU nvarchar(20), FIS_TARIHI datetime,
    BORC_DV decimal(18, 2), ALACAK_DV decimal(18, 2), YETKI_KODU nvarchar(20), BORC_ST decimal(18, 2), GZK nvarchar(10));
CREATE TABLE dbo.STOKKART (STOK_KOD nvarchar(20), ACIKLAMA nvarchar(50), ANA_BIRIM nvarchar(10), ASGARI_STK float, DELETED nvarchar(1), KART_TURU nvarchar(20));
CREATE TABLE dbo.STOKHAR (ID int, STOK_KOD nvarchar(20), TARIH datetime, S_TIPI int, ADET float, BIRIM_ADET float, DELETED nvarchar(1), AMBAR_KOD nvarchar(20),
    FIS_TURU nvarchar(30), FIS_NO int, KDV_H_FIYAT decimal(18, 4), KDV_H_TUTAR decimal(18, 2), KDV_DAH_FIY decimal(18, 4), KDV_DAH_TUT decimal(18, 2),
    KDV_ORANI float, NORMAL_IADE int);
CREATE TABLE dbo.URUNKART (URUN_KOD nvarchar(20), ACIKLAMA nvarchar(50), ANA_BIRIM nvarchar(10), CATEGORY nvarchar(30), DELETED nvarchar(1));
CREATE TABLE dbo.URUNSTOKDETAY (ID int, URUN_KOD nvarchar(20));
CREATE TABLE dbo.URUNSTOKHAR (DETID int, SIRA int, STOK_KOD nvarchar(20), MIKTAR float, BIRIM nvarchar(10));
CREATE TABLE dbo.STOKRECETE (STOK_SIRA nvarchar(20), SIRA int, STOK_KOD nvarchar(20), STOK_MIKTARI float, STOK_BIRIM nvarchar(10));
CREATE TABLE dbo.MUSTERI (KOD nvarchar(20), ADI nvarchar(30), SOYADI nvarchar(30), CEP_TEL nvarchar(20), TEL_1 nvarchar(20), TEL_2 nvarchar(20));
CREATE TABLE dbo.PERSONEL (Kod nvarchar(10), ADI nvarchar(30), SOYADI nvarchar(30));
CREATE TABLE dbo.CARIHAR (ID int, KODUM nvarchar(20), TUR nvarchar(20), DELETED nvarchar(1), KAP_TAR datetime, BORC_YEREL float, ALACAK_YEREL float,
    FIS_TURU nvarchar(30), FIS_NO int, ACIKLAMA nvarchar(100), ADTR int);
CREATE FUNCTION dbo.FN_MCPHAR() RETURNS TABLE AS RETURN (SELECT * FROM CARIHAR);
CREATE FUNCTION dbo.FN_MCPHAR2(@kod nvarchar(20), @tur nvarchar(20)) RETURNS TABLE AS RETURN (SELECT * FROM CARIHAR WHERE KODUM = @kod AND TUR = @tur);
CREATE TABLE dbo.MASRAF (KOD nvarchar(20), ADI nvarchar(50), MASRAF_GRUBU nvarchar(30), DELETED nvarchar(1));
CREATE TABLE dbo.FTRHAR (ID int, TARIH datetime, STOK_KOD nvarchar(20), ACIKLAMA nvarchar(100), FIS_NO int, FIS_TURU nvarchar(30),
    KDV_H_TUTAR decimal(18, 2), KDV_DAH_TUT decimal(18, 2), DELETED nvarchar(1), SUBE_KODU nvarchar(10));
CREATE TABLE dbo.FTRDET (FIS_NO int, FIS_TURU nvarchar(30), UNVANI nvarchar(60), DELETED nvarchar(1));
CREATE TABLE dbo.MASHAR (ID int, OD_YER nvarchar(30), TARIH datetime, KODUM nvarchar(20), TUTAR decimal(18, 2), DELETED nvarchar(1), SUBE_KODU nvarchar(10));
CREATE FUNCTION dbo.FN_MASHAR() RETURNS TABLE AS RETURN (SELECT * FROM MASHAR);

-- İş günleri: 1 kapalı, 2 gün sonu yapılmamış, 3 açık (son gün).
INSERT INTO BSR VALUES (1, '2026-03-02', 1), (2, '2026-03-03', 0), (3, '2026-03-04', 0);

-- Adisyonlar (ID, FIS_NO, IL_ID, IL_TARIH, FIS_TURU, DELETED, KAPANDI, NET_TUTAR, SUBE_KODU, KISI_SAYISI, TOPLAM_INDIRIM, IKR_OR,
-- SATIS_TURU, KAYDEDEN, MASA, SIL_SAATI, SILEN, BASLAMA_SAATI, CARI_KOD)
INSERT INTO FATFIS VALUES
 (1, 1001, 1, '2026-03-02 12:10', 'Adisyon', NULL, 'K', 250.00, '01', 2, 10.00, 0, N'Salon', N'Ali', 5, NULL, NULL, '12:10', NULL),
 (2, 1002, 1, '2026-03-02 13:30', 'Adisyon', NULL, 'K', 120.00, '01', 1, 0, 0, N'Paket', N'Ayşe', 0, NULL, NULL, '13:30', 'M001'),
 (3, 1003, 1, '2026-03-02 19:05', 'Adisyon', NULL, 'K', 0.00, '02', 2, 0, 100, N'Salon', N'Ali', 7, NULL, NULL, '19:05', NULL),
 (4, 1004, 1, '2026-03-02 20:00', 'Adisyon', 'X', NULL, 80.00, '01', 1, 0, 0, N'Salon', N'Ayşe', 2, '20:30', N'Ayşe', '20:00', NULL),
 (5, 2001, 2, '2026-03-03 12:45', 'Adisyon', NULL, 'K', 300.00, '02', 3, 0, 0, N'Salon', N'Mehmet', 3, NULL, NULL, '12:45', 'M002'),
 (6, 2002, 2, '2026-03-03 18:20', 'Adisyon', NULL, 'K', 90.00, '01', 1, 0, 0, N'Yemeksepeti', N'Ayşe', 0, NULL, NULL, '18:20', 'M001'),
 (7, 3001, 3, '2026-03-04 11:15', 'Adisyon', NULL, NULL, 60.00, '01', 2, 0, 0, N'Salon', N'Ali', 4, NULL, NULL, '11:15', NULL);

-- Satırlar (ID, FIS_NO, IL_ID, IL_TARIH, FIS_TURU, DELETED, STOK_KOD, ACIKLAMA, F_GRUP, ADET, BIRIM_ADET, DOVIZ_TUTARI, F_DURUM,
-- KAYDEDEN, KAY_SAATI, DUZELTEN, DUZ_SAATI, KDV_SEKLI, KDV_ORANI, SIPARIS_SAY, PERSONEL_KOD); F_DURUM 2 iptal, 7 zayi, 8 ikram.
INSERT INTO FATHAR VALUES
 (1, 1001, 1, '2026-03-02 12:10', 'Adisyon', NULL, 'U01', N'Hamburger', N'Yemek', 2, 1, 200.00, 0, N'Ali', '12:10', NULL, NULL, N'Dahil', 10, 1, 'P01'),
 (2, 1001, 1, '2026-03-02 12:10', 'Adisyon', NULL, 'U02', N'Ayran', N'İçecek', 1, 1, 20.00, 0, N'Ali', '12:11', NULL, NULL, N'Dahil', 10, 1, 'P01'),
 (3, 1001, 1, '2026-03-02 12:10', 'Adisyon', NULL, 'U04', N'Çay', N'İçecek', 3, 1, 30.00, 0, N'Ali', '12:12', NULL, NULL, N'Dahil', 10, 2, 'P01'),
 (4, 1001, 1, '2026-03-02 12:10', 'Adisyon', NULL, 'U02', N'Ayran', N'İçecek', 1, 1, 20.00, 2, N'Ali', '12:13', N'Ayşe', '12:20', N'Dahil', 10, 1, 'P01'),
 (5, 1002, 1, '2026-03-02 13:30', 'Adisyon', NULL, 'U01', N'Hamburger', N'Yemek', 1, 1, 100.00, 0, N'Ayşe', '13:30', NULL, NULL, N'Dahil', 10, 1, 'P02'),
 (6, 1002, 1, '2026-03-02 13:30', 'Adisyon', NULL, 'U02', N'Ayran', N'İçecek', 1, 1, 20.00, 0, N'Ayşe', '13:31', NULL, NULL, N'Dahil', 10, 1, 'P02'),
 (7, 1003, 1, '2026-03-02 19:05', 'Adisyon', NULL, 'U04', N'Çay', N'İçecek', 2, 1, 20.00, 0, N'Ali', '19:05', NULL, NULL, N'Dahil', 10, 1, 'P01'),
 (8, 1004, 1, '2026-03-02 20:00', 'Adisyon', NULL, 'U02', N'Ayran', N'İçecek', 4, 1, 80.00, 0, N'Ayşe', '20:00', NULL, NULL, N'Dahil', 10, 1, 'P02'),
 (9, 2001, 2, '2026-03-03 12:45', 'Adisyon', NULL, 'U03', N'Pizza', N'Yemek', 2, 1, 300.00, 0, N'Mehmet', '12:45', NULL, NULL, N'Dahil', 10, 1, NULL),
 (10, 2001, 2, '2026-03-03 12:45', 'Adisyon', NULL, 'U01', N'Hamburger', N'Yemek', 1, 1, 100.00, 7, N'Mehmet', '12:46', N'Ali', '13:00', N'Dahil', 10, 1, NULL),
 (11, 2001, 2, '2026-03-03 12:45', 'Adisyon', NULL, 'U02', N'Ayran', N'İçecek', 1, 1, 20.00, 8, N'Mehmet', '12:47', N'Ali', '13:05', N'Dahil', 10, 1, NULL),
 (12, 2002, 2, '2026-03-03 18:20', 'Adisyon', NULL, 'U02', N'Ayran', N'İçecek', 2, 1, 40.00, 0, N'Ayşe', '18:20', NULL, NULL, N'Dahil', 10, 1, 'P02'),
 (13, 2002, 2, '2026-03-03 18:20', 'Adisyon', NULL, 'U04', N'Çay', N'İçecek', 5, 1, 50.00, 0, N'Ayşe', '18:40', NULL, NULL, N'Dahil', 10, 2, 'P02'),
 (14, 3001, 3, '2026-03-04 11:15', 'Adisyon', NULL, 'U02', N'Ayran', N'İçecek', 3, 1, 60.00, 0, N'Ali', '11:15', NULL, NULL, N'Dahil', 10, 1, 'P01');

-- Ödemeler (ID, DETID, FIS_TURU, ODEME_TURU, HESAP_TURU, GER_TUTAR, DELETED, IL_TARIH, SUBE_KODU, HESAP_TR, HESAP_KODU, FIS_TARIHI,
-- BORC_DV, ALACAK_DV, YETKI_KODU, BORC_ST, GZK). Adisyon 2001'in ödemesi 10 eksik.
INSERT INTO FATODEME VALUES
 (1, 1, 'Adisyon', N'Nakit', N'Kasa', 160.00, NULL, '2026-03-02 12:50', '01', NULL, NULL, '2026-03-02', 0, 160, NULL, 0, NULL),
 (2, 1, 'Adisyon', N'PARA ÜSTÜ', N'Kasa', -10.00, NULL, '2026-03-02 12:50', '01', NULL, NULL, '2026-03-02', 0, 0, NULL, 0, NULL),
 (3, 1, 'Adisyon', N'Kredi Kartı', N'Banka', 100.00, NULL, '2026-03-02 12:50', '01', NULL, NULL, '2026-03-02', 0, 100, NULL, 0, NULL),
 (4, 2, 'Adisyon', NULL, N'Açık Hesap', 120.00, NULL, '2026-03-02 13:40', '01', N'Müşteri', 'M001', '2026-03-02', 120, 0, NULL, 0, NULL),
 (5, 5, 'Adisyon', N'Kredi Kartı', N'Banka', 290.00, NULL, '2026-03-03 13:30', '02', NULL, NULL, '2026-03-03', 0, 290, NULL, 0, NULL),
 (6, 6, 'Adisyon', N'Yemeksepeti', N'Banka', 90.00, NULL, '2026-03-03 18:50', '01', NULL, NULL, '2026-03-03', 0, 90, NULL, 0, NULL),
 (7, NULL, 'Tahsilat', N'Nakit', N'Kasa', 50.00, NULL, '2026-03-03 15:00', '01', N'Müşteri', 'M001', '2026-03-03', 0, 50, NULL, 0, NULL);

-- Stok kartları: H02 asgari altında kalır, H03 eksiye düşer, H05 hiç hareket görmez, Y01 yarı mamul (üretim reçeteli).
INSERT INTO STOKKART VALUES
 ('H01', N'Köfte', 'kg', 2, NULL, N'Hammadde'), ('H02', N'Ekmek', 'adet', 10, NULL, N'Hammadde'),
 ('H03', N'Yoğurt', 'lt', 1, NULL, N'Hammadde'), ('H04', N'Un', 'kg', 0, NULL, N'Hammadde'),
 ('H05', N'Peynir', 'kg', 0, NULL, N'Hammadde'), ('H06', N'Çay', 'kg', 0, NULL, N'Hammadde'),
 ('Y01', N'Pizza hamuru', 'adet', 0, NULL, N'Yarı Mamul');

-- Stok hareketleri (ID, STOK_KOD, TARIH, S_TIPI 1 giriş / 2 çıkış, ADET, BIRIM_ADET, DELETED, AMBAR_KOD, FIS_TURU, FIS_NO,
-- KDV_H_FIYAT, KDV_H_TUTAR, KDV_DAH_FIY, KDV_DAH_TUT, KDV_ORANI, NORMAL_IADE). Köftenin dönem içinde fiyatı değişir.
INSERT INTO STOKHAR VALUES
 (1, 'H01', '2026-02-20', 1, 10, 1, NULL, N'Mutfak', N'Alış Faturası', 501, 200.0000, 2000.00, 220.0000, 2200.00, 10, 1),
 (2, 'H02', '2026-02-25', 1, 5, 10, NULL, N'Mutfak', N'Alış Faturası', 502, 50.0000, 250.00, 55.0000, 275.00, 10, 1),
 (3, 'H03', '2026-02-25', 1, 10, 1, NULL, N'Mutfak', N'Alış Faturası', 502, 30.0000, 300.00, 33.0000, 330.00, 10, 1),
 (4, 'H04', '2026-02-26', 1, 20, 1, NULL, N'Depo', N'Alış Faturası', 503, 15.0000, 300.00, 16.5000, 330.00, 10, 1),
 (5, 'H01', '2026-03-03', 1, 5, 1, NULL, N'Mutfak', N'Alış Faturası', 504, 220.0000, 1100.00, 242.0000, 1210.00, 10, 1),
 (6, 'H01', '2026-03-02', 2, 0.45, 1, NULL, N'Mutfak', 'Adisyon', 1001, 0, 0, 0, 0, 0, 1),
 (7, 'H02', '2026-03-02', 2, 3, 1, NULL, N'Mutfak', 'Adisyon', 1001, 0, 0, 0, 0, 0, 1),
 (8, 'H02', '2026-03-02', 2, 42, 1, NULL, N'Mutfak', 'Adisyon', 1002, 0, 0, 0, 0, 0, 1),
 (9, 'H03', '2026-03-03', 2, 12, 1, NULL, N'Mutfak', 'Adisyon', 2002, 0, 0, 0, 0, 0, 1),
 (10, 'H04', '2026-03-03', 2, 0.5, 1, NULL, N'Depo', N'Üretim Fişi', 601, 0, 0, 0, 0, 0, 1),
 (11, 'H01', '2026-03-03', 2, 0.5, 1, NULL, N'Mutfak', N'Fire Fişi', 701, 0, 0, 0, 0, 0, 1),
 (12, 'H06', '2026-02-01', 1, 2, 1, NULL, N'Mutfak', N'Sayım Fişi', 801, 120.0000, 240.00, 132.0000, 264.00, 10, 1),
 (13, 'H06', '2026-03-04', 2, 0.5, 1, NULL, N'Mutfak', N'Sayım Fişi', 802, 120.0000, 60.00, 132.0000, 66.00, 10, 1),
 (14, 'H01', '2026-03-04', 2, 0.15, 1, NULL, N'Mutfak', 'Adisyon', 3001, 0, 0, 0, 0, 0, 1);

INSERT INTO URUNKART VALUES
 ('U01', N'Hamburger', 'porsiyon', N'Yiyecek', NULL), ('U02', N'Ayran', 'adet', N'İçecek', NULL),
 ('U03', N'Pizza', 'adet', N'Yiyecek', NULL), ('U04', N'Çay', 'bardak', N'İçecek', NULL);
-- Ürün reçeteleri: Çay (U04) reçetesiz; Pizza yarı mamul ve alışı olmayan peynir kullanır.
INSERT INTO URUNSTOKDETAY VALUES (1, 'U01'), (2, 'U02'), (3, 'U03');
INSERT INTO URUNSTOKHAR VALUES
 (1, 1, 'H01', 0.15, 'kg'), (1, 2, 'H02', 1, 'adet'), (2, 1, 'H03', 0.2, 'lt'), (3, 1, 'Y01', 1, 'adet'), (3, 2, 'H05', 0.1, 'kg');
INSERT INTO STOKRECETE VALUES ('Y01', 1, 'H04', 0.25, 'kg');

INSERT INTO MUSTERI VALUES
 ('M001', N'Ahmet', N'Yılmaz', '05321112233', NULL, NULL), ('M002', N'Zeynep', N'Kaya', NULL, '02124445566', NULL),
 ('M003', N'Can', N'Öztürk', NULL, NULL, '02167778899');
INSERT INTO PERSONEL VALUES ('P01', N'Ali', N'Demir'), ('P02', N'Ayşe', N'Şahin');
-- Cari hareketler (ID, KODUM, TUR, DELETED, KAP_TAR, BORC_YEREL, ALACAK_YEREL, FIS_TURU, FIS_NO, ACIKLAMA, ADTR).
INSERT INTO CARIHAR VALUES
 (1, 'M001', N'Müşteri', NULL, '2026-02-10', 200, 0, 'Adisyon', 901, N'Şubat açık hesap', 1),
 (2, 'M001', N'Müşteri', NULL, '2026-03-02', 120, 0, 'Adisyon', 1002, N'Adisyon 1002', 1),
 (3, 'M001', N'Müşteri', NULL, '2026-03-03', 0, 50, 'Tahsilat', 7, N'Nakit tahsilat', 2),
 (4, 'M003', N'Müşteri', NULL, '2026-01-05', 75, 0, 'Adisyon', 850, N'Ocak açık hesap', 1);

INSERT INTO MASRAF VALUES
 ('K01', N'Kira', N'Sabit', NULL), ('K02', N'Elektrik', N'Fatura', NULL), ('K03', N'Ortak gider', N'Diğer', NULL);
INSERT INTO FTRHAR VALUES
 (1, '2026-03-02', 'K02', N'Şubat elektrik', 9001, N'Masraf Faturası', 500.00, 600.00, NULL, '01'),
 (2, '2026-03-03', 'K03', N'Merkez ortak gider', 9002, N'Masraf Faturası', 200.00, 240.00, NULL, '02');
INSERT INTO FTRDET VALUES (9001, N'Masraf Faturası', N'Elektrik Dağıtım A.Ş.', NULL), (9002, N'Masraf Faturası', N'Merkez Ofis', NULL);
INSERT INTO MASHAR VALUES (1, N'Kasa', '2026-03-04', 'K01', 1000.00, NULL, '01');


-- ================= A01, 2025 =================
CREATE DATABASE MIKOM_RSP_A01_RESTORAN_2025;
USE MIKOM_RSP_A01_RESTORAN_2025;
CREATE TABLE dbo.BSR (ID int, TARIH datetime, STATU int);
CREATE TABLE dbo.FATFIS (ID int, FIS_NO int, IL_ID int, IL_TARIH datetime, FIS_TURU nvarchar(30), DELETED nvarchar(1), KAPANDI nvarchar(1),
    NET_TUTAR decimal(18, 2), SUBE_KODU nvarchar(10), KISI_SAYISI int, TOPLAM_INDIRIM decimal(18, 2), IKR_OR float, SATIS_TURU nvarchar(30),
    KAYDEDEN nvarchar(30), MASA int, SIL_SAATI nvarchar(8), SILEN nvarchar(30), BASLAMA_SAATI nvarchar(8), CARI_KOD nvarchar(20));
CREATE TABLE dbo.FATHAR (ID int, FIS_NO int, IL_ID int, IL_TARIH datetime, FIS_TURU nvarchar(30), DELETED nvarchar(1), STOK_KOD nvarchar(20),
    ACIKLAMA nvarchar(50), F_GRUP nvarchar(30), ADET float, BIRIM_ADET float, DOVIZ_TUTARI decimal(18, 2), F_DURUM int, KAYDEDEN nvarchar(30),
    KAY_SAATI nvarchar(8), DUZELTEN nvarchar(30), DUZ_SAATI nvarchar(8), KDV_SEKLI nvarchar(10), KDV_ORANI float, SIPARIS_SAY int, PERSONEL_KOD nvarchar(10));
CREATE TABLE dbo.FATODEME (ID int, DETID int, FIS_TURU nvarchar(30), ODEME_TURU nvarchar(30), HESAP_TURU nvarchar(30), GER_TUTAR decimal(18, 2),
    DELETED nvarchar(1), IL_TARIH datetime, SUBE_KODU nvarchar(10), HESAP_TR nvarchar(20), HESAP_KODU nvarchar(20), FIS_TARIHI datetime,
    BORC_DV decimal(18, 2), ALACAK_DV decimal(18, 2), YETKI_KODU nvarchar(20), BORC_ST decimal(18, 2), GZK nvarchar(10));

INSERT INTO BSR VALUES (1, '2025-03-03', 1);
INSERT INTO FATFIS VALUES
 (1, 501, 1, '2025-03-03 12:00', 'Adisyon', NULL, 'K', 180.00, '01', 2, 0, 0, N'Salon', N'Ali', 1, NULL, NULL, '12:00', NULL),
 (2, 502, 1, '2025-03-03 14:00', 'Adisyon', NULL, 'K', 70.00, '02', 1, 0, 0, N'Paket', N'Ayşe', 0, NULL, NULL, '14:00', NULL);
INSERT INTO FATHAR VALUES
 (1, 501, 1, '2025-03-03 12:00', 'Adisyon', NULL, 'U01', N'Hamburger', N'Yemek', 2, 1, 180.00, 0, N'Ali', '12:00', NULL, NULL, N'Dahil', 10, 1, 'P01'),
 (2, 502, 1, '2025-03-03 14:00', 'Adisyon', NULL, 'U02', N'Ayran', N'İçecek', 2, 1, 30.00, 0, N'Ayşe', '14:00', NULL, NULL, N'Dahil', 10, 1, 'P02'),
 (3, 502, 1, '2025-03-03 14:00', 'Adisyon', NULL, 'U04', N'Çay', N'İçecek', 4, 1, 40.00, 0, N'Ayşe', '14:01', NULL, NULL, N'Dahil', 10, 1, 'P02');
INSERT INTO FATODEME VALUES
 (1, 1, 'Adisyon', N'Nakit', N'Kasa', 180.00, NULL, '2025-03-03 12:30', '01', NULL, NULL, '2025-03-03', 0, 180, NULL, 0, NULL),
 (2, 2, 'Adisyon', N'Kredi Kartı', N'Banka', 70.00, NULL, '2025-03-03 14:30', '02', NULL, NULL, '2025-03-03', 0, 70, NULL, 0, NULL);


-- ================= B02, 2026 =================
CREATE DATABASE MIKOM_RSP_B02_CAFE_2026;
USE MIKOM_RSP_B02_CAFE_2026;
CREATE TABLE dbo.BSR (ID int, TARIH datetime, STATU int);
CREATE TABLE dbo.FATFIS (ID int, FIS_NO int, IL_ID int, IL_TARIH datetime, FIS_TURU nvarchar(30), DELETED nvarchar(1), KAPANDI nvarchar(1),
    NET_TUTAR decimal(18, 2), SUBE_KODU nvarchar(10), KISI_SAYISI int, TOPLAM_INDIRIM decimal(18, 2), IKR_OR float, SATIS_TURU nvarchar(30),
    KAYDEDEN nvarchar(30), MASA int, SIL_SAATI nvarchar(8), SILEN nvarchar(30), BASLAMA_SAATI nvarchar(8), CARI_KOD nvarchar(20));
CREATE TABLE dbo.FATHAR (ID int, FIS_NO int, IL_ID int, IL_TARIH datetime, FIS_TURU nvarchar(30), DELETED nvarchar(1), STOK_KOD nvarchar(20),
    ACIKLAMA nvarchar(50), F_GRUP nvarchar(30), ADET float, BIRIM_ADET float, DOVIZ_TUTARI decimal(18, 2), F_DURUM int, KAYDEDEN nvarchar(30),
    KAY_SAATI nvarchar(8), DUZELTEN nvarchar(30), DUZ_SAATI nvarchar(8), KDV_SEKLI nvarchar(10), KDV_ORANI float, SIPARIS_SAY int, PERSONEL_KOD nvarchar(10));
CREATE TABLE dbo.FATODEME (ID int, DETID int, FIS_TURU nvarchar(30), ODEME_TURU nvarchar(30), HESAP_TURU nvarchar(30), GER_TUTAR decimal(18, 2),
    DELETED nvarchar(1), IL_TARIH datetime, SUBE_KODU nvarchar(10), HESAP_TR nvarchar(20), HESAP_KODU nvarchar(20), FIS_TARIHI datetime,
    BORC_DV decimal(18, 2), ALACAK_DV decimal(18, 2), YETKI_KODU nvarchar(20), BORC_ST decimal(18, 2), GZK nvarchar(10));

INSERT INTO BSR VALUES (1, '2026-03-02', 1), (2, '2026-03-03', 1);
INSERT INTO FATFIS VALUES
 (1, 11, 1, '2026-03-02 09:30', 'Adisyon', NULL, 'K', 45.00, '01', 1, 0, 0, N'Salon', N'Deniz', 1, NULL, NULL, '09:30', NULL),
 (2, 12, 2, '2026-03-03 10:15', 'Adisyon', NULL, 'K', 75.00, '01', 2, 5.00, 0, N'B02', N'Deniz', 2, NULL, NULL, '10:15', NULL);
INSERT INTO FATHAR VALUES
 (1, 11, 1, '2026-03-02 09:30', 'Adisyon', NULL, 'C01', N'Latte', N'Kahve', 1, 1, 45.00, 0, N'Deniz', '09:30', NULL, NULL, N'Dahil', 10, 1, NULL),
 (2, 12, 2, '2026-03-03 10:15', 'Adisyon', NULL, 'C01', N'Latte', N'Kahve', 1, 1, 45.00, 0, N'Deniz', '10:15', NULL, NULL, N'Dahil', 10, 1, NULL),
 (3, 12, 2, '2026-03-03 10:15', 'Adisyon', NULL, 'C02', N'Kurabiye', N'Tatlı', 2, 1, 30.00, 0, N'Deniz', '10:16', NULL, NULL, N'Dahil', 10, 1, NULL);
INSERT INTO FATODEME VALUES
 (1, 1, 'Adisyon', N'Nakit', N'Kasa', 45.00, NULL, '2026-03-02 09:45', '01', NULL, NULL, '2026-03-02', 0, 45, NULL, 0, NULL),
 (2, 2, 'Adisyon', N'Kredi Kartı', N'Banka', 75.00, NULL, '2026-03-03 10:30', '01', NULL, NULL, '2026-03-03', 0, 75, NULL, 0, NULL);


-- ================= B02, 2025: satış tabloları yok =================
CREATE DATABASE MIKOM_RSP_B02_CAFE_2025;
USE MIKOM_RSP_B02_CAFE_2025;
CREATE TABLE dbo.BSR (ID int, TARIH datetime, STATU int);
