-- Example data for a run, recorded as the weighbridge program would: one user (login operator / 4711)
-- and one weighing waiting to be handed on.
INSERT INTO KNT_BASF (KODU, ADI, ADISOYAD, SICILNO, DELETED) VALUES ('4711', 'operator', 'Ali Veli', '12345678901', 0)
GO
INSERT INTO KNT_CIKIS (MAK, PLK, TAR1, SAAT1, TAR2, SAAT2, CINS, MUS, KODU, KODU1, KODU2, KASA, ACK, GEL, GIT, TART1, TART2, NET, KULLANICIREF, GUID, HES)
VALUES ('1001', '06ABC123', GETDATE(), '10:00:00', GETDATE(), '10:20:00', 'KUM', 'ALICI AS', 'satis', 'M1', 'C1', 'K1', 'MSCU1234567', 'Ahmet Yilmaz', '12345678901', 30000, 12000, 18000, '4711', 'g-1001', 0)
GO
