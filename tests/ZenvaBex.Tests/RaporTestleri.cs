/*
 * Drives the report screen through RaporEkrani the way a user would. Each test picks a report by
 * its menu button name and fetches a date range. It then compares the result table's cells, the
 * summary cards and the grid state with figures expected from the sample company data. Drill-downs
 * are opened by invoking the grid's double-click handler on a row and closed with the back button.
 * Expense exclusions and commission rates are stored per company in the user folder, so those
 * tests start from a fresh folder and reload the settings to check what was saved.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ZenvaBex.Tests
{
    /// <summary>
    /// Raporlar, SQL Server yerine geçen sunucudaki örnek veriyle (stubs/SqlSunucu/ornek_veri.sql, A01 2026):
    /// beklenen rakamlar o dosyadaki satırlardan elle hesaplandı.
    /// </summary>
    public class RaporTestleri
    {
        /// <summary>
        /// The shared range takes in every sales day of the sample month. Tests reuse it so that
        /// their totals can be compared with each other.
        /// </summary>
        static readonly DateTime Bas = new DateTime(2026, 3, 1), Son = new DateTime(2026, 3, 4);

        /// <summary>
        /// Compares values as strings, so an int, decimal or string key all match the same cell.
        /// Single throws when no row or more than one row matches, which also catches duplicate
        /// keys.
        /// </summary>
        static DataRow Satir(DataTable t, string kolon, object deger) =>
            t.Rows.Cast<DataRow>().Single(r => Equals(Convert.ToString(r[kolon]), Convert.ToString(deger)));

        static void CiftTikla(RaporEkrani e, string kolon, string deger)
        {
            var izgara = e.Alan<DataGridView>("dgvRapor");
            // Finds the row by the value shown in the grid cell, not by a position in the data
            // table. The first match wins.
            int sira = izgara.Rows.Cast<DataGridViewRow>().First(r => Convert.ToString(r.Cells[kolon].Value) == deger).Index;
            // Calls the handler with column 0 of the found row, which is enough for the handler to
            // pick its row, and skips any mouse simulation.
            Arayuz.Cagir(e.Form, "dgvRapor_CellDoubleClick", izgara, new DataGridViewCellEventArgs(0, sira));
            // The wait also requires a non-null Sonuc, so it ends only once the drill-down result
            // is built and not merely when the screen is idle.
            Arayuz.Bekle(() => !e.Alan<bool>("_calisiyor") && e.Sonuc != null);
        }

        [Fact]
        public void Menu_dugmesi_raporunu_secer_ve_isaretler()
        {
            using (var e = new RaporEkrani())
            {
                e.Sec("btnRaporStok");
                Assert.Equal("Stok", e.Alan<object>("_rapor").ToString());
                Assert.Equal("Stok Durumu", e.Alan<Label>("lblRaporBaslik").Text);
                // Only the chosen menu button stays checked, and the one for the previously
                // selected report is cleared.
                Assert.True(e.Alan<Guna.UI2.WinForms.Guna2Button>("btnRaporStok").Checked);
                Assert.False(e.Alan<Guna.UI2.WinForms.Guna2Button>("btnRaporPanel").Checked);
                // The warehouse selector is expected to be visible when the stock report is
                // selected.
                Assert.True(e.Alan<ComboBox>("cmbDepo").Visible);
            }
        }

        [Fact]
        public void Yil_secicisi_sirketin_yillarini_yeniden_eskiye_listeler()
        {
            using (var e = new RaporEkrani())
            {
                var yillar = e.Alan<ComboBox>("cmbVeritabani").Items.Cast<object>().Select(o => o.ToString()).ToList();
                // The sample company has two yearly databases, and the newest one comes first.
                Assert.Equal(2, yillar.Count);
                Assert.Contains("2026", yillar[0]);
                Assert.Contains("2025", yillar[1]);
            }
        }

        [Fact]
        public void Ciro_gunlere_gore_adisyon_kisi_ciro_ikram_ve_iptal()
        {
            using (var e = new RaporEkrani())
            {
                e.Sec("btnRaporCiro");
                DataTable t = e.Getir(Bas, Son);
                // Only days with sales get a row, so the range yields three rows.
                Assert.Equal(3, t.Rows.Count);
                DataRow g = t.Rows[0];
                Assert.Equal(new DateTime(2026, 3, 2), g["Tarih"]);
                Assert.Equal(3, g["Adisyon"]); Assert.Equal(5, g["Kişi"]); Assert.Equal(370m, g["Ciro"]);
                // The average ticket is 370 / 3 = 123.333…, stored rounded to two decimals.
                Assert.Equal(123.33m, g["Ort. Adisyon"]); Assert.Equal(10m, g["İndirim"]);
                Assert.Equal(1, g["İkram"]); Assert.Equal(1, g["İptal"]); Assert.Equal(80m, g["İptal Tutarı"]);
                Assert.Equal(390m, t.Rows[1]["Ciro"]);
                // The three days add up to 820, so the third day holds 820 − 370 − 390 = 60.
                Assert.Equal(820m, t.Rows.Cast<DataRow>().Sum(r => (decimal)r["Ciro"]));
            }
        }

        [Fact]
        public void Sube_secicisi_iki_subede_gorunur_ve_satis_raporlarini_suzer()
        {
            using (var e = new RaporEkrani())
            {
                var subeler = e.Alan<ComboBox>("cmbSube");
                // The branch list fills in only after the screen opens, so the test waits for the
                // "all branches" entry plus the two branches.
                Arayuz.Bekle(() => subeler.Items.Count == 3);
                Assert.True(subeler.Visible);
                Assert.Equal(new[] { "Tüm şubeler", "Merkez", "Sahil" }, subeler.Items.Cast<object>().Select(o => o.ToString()));
                e.Sec("btnRaporCiro");
                // Index 2 is the second branch, because index 0 means all branches.
                subeler.SelectedIndex = 2;
                DataTable t = e.Getir(Bas, Son);
                // Sahil (02): 03.03 2001 numaralı adisyon ve 03.02 ikramlı 1003.
                Assert.Equal(300m, t.Rows.Cast<DataRow>().Sum(r => (decimal)r["Ciro"]));
                Assert.Equal(2, t.Rows.Cast<DataRow>().Sum(r => (int)r["Adisyon"]));
            }
        }

        [Fact]
        public void Odeme_turleri_satis_ve_tahsilat()
        {
            using (var e = new RaporEkrani())
            {
                e.Sec("btnRaporOdeme");
                DataTable t = e.Getir(Bas, Son);
                DataRow kart = Satir(t, "Ödeme Türü", "Kredi Kartı");
                Assert.Equal(390m, kart["Tutar"]); Assert.Equal(2, kart["İşlem"]);
                // A payment type can show up once for sales and once for account collections, so
                // the cash row is picked by both type and kind.
                Assert.Equal(160m, t.Rows.Cast<DataRow>().Single(r => (string)r["Ödeme Türü"] == "Nakit" && (string)r["Tür"] == "Satış")["Tutar"]);
                // Para üstü satırı kendi hesap türünde toplanır ve işlem sayılmaz.
                Assert.Equal(0, t.Rows.Cast<DataRow>().Single(r => (string)r["Ödeme Türü"] == "Kasa")["İşlem"]);
                // The cards read the same total in culture-formatted text, with two decimals and
                // the currency sign.
                Assert.Equal("750.00 ₺", e.Kart("SATIŞ ÖDEMELERİ"));
                Assert.Equal("50.00 ₺", e.Kart("AÇIK HESAP TAHSİLATI"));
            }
        }

        [Fact]
        public void Urun_satis_ikram_iptal_zayi()
        {
            using (var e = new RaporEkrani())
            {
                e.Sec("btnRaporUrun");
                DataTable t = e.Getir(Bas, Son);
                DataRow ayran = Satir(t, "Kod", "U02");
                // The column types are part of the rule: quantity is double, amounts are decimal
                // and counts are int. Assert.Equal on a boxed cell fails on a type mismatch, for
                // example 7 against 7d.
                Assert.Equal(7d, ayran["Miktar"]); Assert.Equal(140m, ayran["Tutar"]); Assert.Equal(4, ayran["Adisyon"]);
                Assert.Equal(20m, ayran["İkram Tutarı"]); Assert.Equal(20m, ayran["İptal Tutarı"]);
                Assert.Equal(100m, Satir(t, "Kod", "U01")["Zayi Tutarı"]);
                Assert.Equal(20m, Satir(t, "Kod", "U04")["İkram Tutarı"]);
                Assert.Equal("Hamburger", e.Kart("EN ÇOK SATAN"));
            }
        }

        [Fact]
        public void Kanal_adisyon_ciro_ikram_ve_gun()
        {
            using (var e = new RaporEkrani())
            {
                e.Sec("btnRaporKanal");
                DataTable t = e.Getir(Bas, Son);
                DataRow salon = Satir(t, "Kanal", "Salon");
                // Gün counts the distinct days on which the channel had tickets.
                Assert.Equal(4, salon["Adisyon"]); Assert.Equal(610m, salon["Ciro"]); Assert.Equal(1, salon["İkram"]); Assert.Equal(3, salon["Gün"]);
                Assert.Equal(90m, Satir(t, "Kanal", "Yemeksepeti")["Ciro"]);
            }
        }

        [Fact]
        public void Personel_satis_ek_siparis_iptal_ikram()
        {
            using (var e = new RaporEkrani())
            {
                e.Sec("btnRaporPersonel");
                DataTable t = e.Getir(Bas, Son);
                DataRow ali = Satir(t, "Kullanıcı", "Ali");
                Assert.Equal(2, ali["Adisyon"]); Assert.Equal(310m, ali["Tutar"]); Assert.Equal(30m, ali["Ek Sipariş Tutarı"]);
                Assert.Equal(2, ali["İkram"]); Assert.Equal(40m, ali["İkram Tutarı"]);
                DataRow ayse = Satir(t, "Kullanıcı", "Ayşe");
                Assert.Equal(1, ayse["İptal"]); Assert.Equal(20m, ayse["İptal Tutarı"]);
            }
        }

        [Fact]
        public void Iptal_ikram_zayi_ve_silinen_adisyon_satirlari()
        {
            using (var e = new RaporEkrani())
            {
                e.Sec("btnRaporIptal");
                DataTable t = e.Getir(Bas, Son);
                // Rows come in a fixed order by type, and tests read rows by index on that basis.
                Assert.Equal(new[] { "İptal", "İkram (adisyon)", "Silinen adisyon", "Zayi", "İkram" }, t.Rows.Cast<DataRow>().Select(r => (string)r["Tür"]));
                Assert.Equal("Ali Demir", t.Rows[0]["Personel"]);
                // The third row is the deleted ticket, and its 80 matches the cancel amount in the
                // turnover report.
                Assert.Equal(80m, t.Rows[2]["Tutar"]);
            }
        }

        [Fact]
        public void Saatlik_yogunluk_en_yogun_saat()
        {
            using (var e = new RaporEkrani())
            {
                e.Sec("btnRaporSaat");
                DataTable t = e.Getir(Bas, Son);
                DataRow oglen = Satir(t, "Saat", "12:00");
                Assert.Equal(2, oglen["Adisyon"]); Assert.Equal(550m, oglen["Ciro"]);
                // StartsWith leaves room for extra text after the hour on the card.
                Assert.StartsWith("12:00", e.Kart("EN YOĞUN SAAT"));
            }
        }

        [Fact]
        public void Genel_bakis_secilen_gunun_ozeti()
        {
            using (var e = new RaporEkrani())
            {
                // Changing the end date can start a load of its own, so the test waits for it to
                // finish before clicking fetch. This keeps two runs from overlapping.
                e.Alan<DateTimePicker>("dtBitis").Value = new DateTime(2026, 3, 2);
                Arayuz.Bekle(() => !e.Alan<bool>("_calisiyor"));
                e.Alan<Button>("btnGetir").PerformClick();
                Arayuz.Bekle(() => !e.Alan<bool>("_calisiyor"));
                // These cards show the first sales day of the month and match that day's row in
                // the turnover report: 370, 3 tickets, one cancel and one giveaway.
                Assert.Equal("370.00 ₺", e.Kart("CİRO"));
                Assert.Equal("3", e.Kart("ADİSYON"));
                Assert.Equal("1 · 1", e.Kart("İPTAL · İKRAM"));
                // This overview is the report shown when no menu button is clicked.
                Assert.True(e.Alan<Control>("ozetPaneli").Visible);
            }
        }

        [Fact]
        public void Bos_aralikta_kayit_yok_denir()
        {
            using (var e = new RaporEkrani())
            {
                e.Sec("btnRaporCiro");
                // Getir may return null or an empty table for an empty range. The pattern match
                // makes both cases pass, while any table with rows fails.
                Assert.Null(e.Getir(new DateTime(2026, 5, 1), new DateTime(2026, 5, 2)) is DataTable t && t.Rows.Count > 0 ? t : null);
                Assert.Equal("Seçilen tarih aralığında kayıt yok.", e.BosMesaji);
            }
        }

        [Fact]
        public void Arama_kutusu_izgarayi_suzer_ve_ay_secimi_tarihleri_ayin_basina_sonuna_koyar()
        {
            using (var e = new RaporEkrani())
            {
                e.Sec("btnRaporUrun");
                e.Getir(Bas, Son);
                // The search text hides grid rows without refetching. Among the products, only the
                // one whose name contains the text stays visible.
                e.Alan<TextBox>("txtAra").Text = "ayr";
                Assert.Equal(1, e.Alan<DataGridView>("dgvRapor").Rows.Cast<DataGridViewRow>().Count(r => r.Visible));
                // Builds the month menu through reflection because the test never opens it with a
                // click.
                Arayuz.Cagir(e.Form, "AyMenusunuDoldur");
                var menu = e.Alan<ContextMenuStrip>("_ayMenusu");
                menu.Items.Cast<ToolStripItem>().First(i => i.Text.StartsWith("Mart 2026")).PerformClick();
                Arayuz.Bekle(() => !e.Alan<bool>("_calisiyor"));
                Assert.Equal(new DateTime(2026, 3, 1), e.Alan<DateTimePicker>("dtBaslangic").Value.Date);
                // Picking a month moves the range to that month's first and last day, so the end
                // date shows the month's real length.
                Assert.Equal(new DateTime(2026, 3, 31), e.Alan<DateTimePicker>("dtBitis").Value.Date);
            }
        }

        [Fact]
        public void Stok_durumlari_ve_hareket_dokumu_geri_ile_doner()
        {
            using (var e = new RaporEkrani())
            {
                e.Sec("btnRaporStok");
                DataTable t = e.Getir(Bas, Son);
                Assert.Equal("Asgari altında", Satir(t, "Kod", "H02")["Durum"]);
                Assert.Equal("Eksi stok", Satir(t, "Kod", "H03")["Durum"]);
                Assert.Equal("Hareket yok", Satir(t, "Kod", "H05")["Durum"]);
                DataRow kofte = Satir(t, "Kod", "H01");
                // Remaining stock is the carried-over amount plus inputs minus outputs: 10 + 5 −
                // 1.1 = 13.9.
                Assert.Equal(10d, kofte["Devir"]); Assert.Equal(5d, kofte["Giriş"]); Assert.Equal(1.1d, kofte["Çıkış"]); Assert.Equal(13.9d, kofte["Kalan"]);
                // 3363.80 / 13.9 = 242, so stock is valued at the later, tax-inclusive purchase
                // price.
                Assert.Equal(3363.80m, kofte["Değer"]);

                CiftTikla(e, "Kod", "H01");
                Assert.Equal("Hareket", e.Alan<object>("_rapor").ToString());
                DataTable h = Arayuz.Alan<DataTable>(e.Sonuc, "Tablo");
                Assert.Equal("Devir", h.Rows[0]["Hareket"]);
                // The movement list starts from the carried-over row and ends on a running balance
                // equal to Kalan. It is compared within three decimals because the running sum is
                // floating point.
                Assert.Equal(13.9d, Convert.ToDouble(h.Rows[h.Rows.Count - 1]["Bakiye"]), 3);

                e.Alan<Button>("btnGeri").PerformClick();
                Arayuz.Bekle(() => !e.Alan<bool>("_calisiyor"));
                Assert.Equal("Stok", e.Alan<object>("_rapor").ToString());
            }
        }

        [Fact]
        public void Maliyet_son_alis_fiyatiyla_ve_recete_agaci()
        {
            using (var e = new RaporEkrani())
            {
                e.Sec("btnRaporMaliyet");
                DataTable t = e.Getir(Bas, Son);
                DataRow hamburger = Satir(t, "Kod", "U01");
                // 0,15 kg köfte × 220 (02.20 alışı, KDV dahil) + 1 ekmek × 5,50.
                Assert.Equal(38.50m, hamburger["Birim Maliyet"]); Assert.Equal(115.50m, hamburger["Maliyet"]);
                // 41.80 equals 0.15 × 242 + 5.50, that is, one portion costed at the later
                // purchase price.
                Assert.Equal(41.80m, hamburger["İkram / Zayi Maliyeti"]);
                Assert.Equal("Reçetesiz", Satir(t, "Kod", "U04")["Not"]);
                // The note counts the recipe items that have no purchase, and for pizza that is
                // the cheese alone.
                Assert.Equal("Alışı yok: 1 kalem", Satir(t, "Kod", "U03")["Not"]);

                CiftTikla(e, "Kod", "U03");
                Assert.Equal("Recete", e.Alan<object>("_rapor").ToString());
                DataTable r = Arayuz.Alan<DataTable>(e.Sonuc, "Tablo");
                Assert.Contains(r.Rows.Cast<DataRow>(), x => Convert.ToString(x["Kalem"]).Contains("Un"));
            }
        }

        [Fact]
        public void Kontrol_bulgulari()
        {
            using (var e = new RaporEkrani())
            {
                e.Sec("btnRaporKontrol");
                DataTable t = e.Getir(Bas, Son);
                Assert.Equal(1, Satir(t, "Kontrol", "Eksi stok")["Bulgu"]);
                Assert.Equal(1, Satir(t, "Kontrol", "Gün sonu yapılmamış gün")["Bulgu"]);
                Assert.Equal(10m, Satir(t, "Kontrol", "Ödemesi tutmayan kapalı adisyon")["Tutar"]);
                Assert.Equal(80m, Satir(t, "Kontrol", "Reçetesiz satılan ürün")["Tutar"]);
                Assert.Equal(1, Satir(t, "Kontrol", "Alışı olmayan hammadde")["Bulgu"]);
                // Double-clicking a finding does not open a new report. It leaves visible only the
                // grid rows that belong to that finding.
                CiftTikla(e, "Kontrol", "Alışı olmayan hammadde");
                var gorunen = e.Alan<DataGridView>("dgvRapor").Rows.Cast<DataGridViewRow>().Where(r => r.Visible).ToList();
                Assert.Single(gorunen);
                // The record cell joins the item and the product that uses it, each written as
                // name, two spaces and the code in parentheses.
                Assert.Equal("Peynir  (H05) · Pizza  (U03)", Convert.ToString(gorunen[0].Cells["Kayıt"].Value));
            }
        }

        [Fact]
        public void Fire_kayip_ve_tutari()
        {
            using (var e = new RaporEkrani())
            {
                e.Sec("btnRaporFire");
                DataTable t = e.Getir(Bas, Son);
                DataRow kofte = Satir(t, "Kod", "H01");
                // Floating-point quantities are compared to six decimals.
                Assert.Equal(0.6d, (double)kofte["Teorik Tüketim"], 6); Assert.Equal(0.5d, (double)kofte["Fire / Zayi"], 6);
                // The loss is the waste quantity at the later tax-inclusive price: 0.5 × 242 =
                // 121.
                Assert.Equal(121m, kofte["Kayıp Tutarı"]);
            }
        }

        [Fact]
        public void Musteri_bakiyeleri_ve_ekstre()
        {
            using (var e = new RaporEkrani())
            {
                e.Sec("btnRaporMusteri");
                DataTable t = e.Getir(Bas, Son);
                DataRow ahmet = Satir(t, "Kod", "M001");
                Assert.Equal(2, ahmet["Sipariş"]); Assert.Equal(210m, ahmet["Tutar"]); Assert.Equal(270d, ahmet["Bakiye"]);
                Assert.Equal(75d, Satir(t, "Kod", "M003")["Bakiye"]);
                // The open-account card sums the customer balances: 270 + 75 = 345.
                Assert.Equal("345.00 ₺", e.Kart("AÇIK HESAP"));

                CiftTikla(e, "Kod", "M001");
                Assert.Equal("Ekstre", e.Alan<object>("_rapor").ToString());
                DataTable x = Arayuz.Alan<DataTable>(e.Sonuc, "Tablo");
                // Devir 200, +120 borç, −50 tahsilat.
                Assert.Equal(270m, x.Rows[x.Rows.Count - 1]["Bakiye"]);
            }
        }

        [Fact]
        public void Masraf_ve_net_kara_katilmayan_masraf_secimi_saklanir()
        {
            Arayuz.YeniKullaniciKlasoru();
            // Clearing the saved exclusions lets the test start with every expense counted.
            Properties.Settings.Default.MasrafHaric = null;
            using (var e = new RaporEkrani())
            {
                e.Sec("btnRaporMasraf");
                DataTable t = e.Getir(Bas, Son);
                Assert.Equal(1000m, Satir(t, "Kod", "K01")["Toplam"]);
                Assert.Equal(600m, Satir(t, "Kod", "K02")["Toplam"]);
                // K01 and K02 give 1,600, so other expense codes supply the remaining 240 of the
                // 1,840 total.
                Assert.Equal("1,840.00 ₺", e.Kart("TOPLAM MASRAF"));

                // The handler is registered before the button click that opens the dialog. It
                // checks only K01 and confirms.
                Arayuz.AcilincaYap(f => f.Text == "Net kâra katılmayan masraflar", f =>
                {
                    var liste = f.Controls.OfType<CheckedListBox>().Single();
                    Assert.Equal("Elektrik  (K02)  —  600.00 ₺", liste.GetItemText(liste.Items.Cast<System.Collections.Generic.KeyValuePair<string, string>>().Single(p => p.Key == "K02")));
                    for (int i = 0; i < liste.Items.Count; i++)
                        liste.SetItemChecked(i, ((System.Collections.Generic.KeyValuePair<string, string>)liste.Items[i]).Key == "K01");
                    f.DialogResult = DialogResult.OK;
                });
                e.Alan<Button>("btnMasrafHaric").PerformClick();
                // Excluding K01 leaves 1,840 − 1,000 = 840 counted against net profit.
                Assert.Equal("840.00 ₺", e.Kart("MASRAF (NET KÂRA GİREN)"));
            }
            Properties.Settings.Default.Reload();
            // Reload reads back what was saved. An exclusion is stored as the company code, a tab
            // and the expense code.
            Assert.Equal("A01\tK01", Properties.Settings.Default.MasrafHaric.Cast<string>().Single());

            // Liste boşaltılınca şirketin kaydı hiç yazılmaz.
            using (var e = new RaporEkrani())
            {
                e.Sec("btnRaporMasraf");
                e.Getir(Bas, Son);
                Assert.Equal("840.00 ₺", e.Kart("MASRAF (NET KÂRA GİREN)"));
                Arayuz.AcilincaYap(f => f.Text == "Net kâra katılmayan masraflar", f =>
                {
                    var liste = f.Controls.OfType<CheckedListBox>().Single();
                    for (int i = 0; i < liste.Items.Count; i++) liste.SetItemChecked(i, false);
                    f.DialogResult = DialogResult.OK;
                });
                e.Alan<Button>("btnMasrafHaric").PerformClick();
                // With nothing excluded, the total card shows the full amount again.
                Assert.Equal("1,840.00 ₺", e.Kart("TOPLAM MASRAF"));
            }
            Properties.Settings.Default.Reload();
            // Unchecking everything removes the company's entry entirely instead of storing an
            // empty one.
            Assert.Empty(Properties.Settings.Default.MasrafHaric.Cast<string>());
        }

        [Fact]
        public void Kar_zarar_ve_komisyon_oranlari()
        {
            // The fresh folder path is kept so that the commission file can be found and
            // overwritten later in the test.
            string klasor = Arayuz.YeniKullaniciKlasoru();
            Properties.Settings.Default.MasrafHaric = null;
            using (var e = new RaporEkrani())
            {
                e.Sec("btnRaporKarZarar");
                DataTable t = e.Getir(Bas, Son);
                Assert.Equal(600m, Satir(t, "Kalem", "Yiyecek")["Satış"]);
                Assert.Equal("810.00 ₺", e.Kart("SATIŞ (KDV DAHİL)"));
                // Net profit here has no commission yet, because no rates are set in the fresh
                // folder.
                Assert.Equal("-1,248.35 ₺", e.Kart("NET KÂR"));

                Arayuz.AcilincaYap(f => f.Text == "Komisyon oranları", f =>
                {
                    var izgara = f.Controls.OfType<DataGridView>().Single();
                    // The rate cell takes text, and "20" is read as a percentage.
                    izgara.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells["Tur"].Value == "Yemeksepeti").Cells["Oran"].Value = "20";
                    f.DialogResult = DialogResult.OK;
                });
                e.Alan<Button>("btnKomisyon").PerformClick();
                // 90 × %20 = 18 komisyon net kârdan düşer.
                Assert.Equal("18.00 ₺", e.Kart("KOMİSYON"));
                // The 18 commission lowers net profit: −1,248.35 − 18 = −1,266.35.
                Assert.Equal("-1,266.35 ₺", e.Kart("NET KÂR"));

                // Okunamayan oran dosyası kaydederken boş sayılmaz: öbür şirketlerin oranları silinmez.
                string dosya = System.IO.Path.Combine(klasor, "Minemex", "Raporlar", "komisyon_oranlari.json");
                // This JSON is cut off before its closing braces, so it cannot be parsed.
                const string bozuk = "{ \"B02\": { \"Nakit\": 2.5 }, \"A01\": { \"Yemeksepeti\": 20";
                System.IO.File.WriteAllText(dosya, bozuk);
                string mesaj = null;
                // The dialog is confirmed unchanged. The check on the grid matches only the rates
                // form, not the error message box.
                Arayuz.AcilincaYap(f => f.Text == "Komisyon oranları" && f.Controls.OfType<DataGridView>().Any(), f => f.DialogResult = DialogResult.OK);
                Arayuz.IletiKutusunuKapat(m => mesaj = m);
                e.Alan<Button>("btnKomisyon").PerformClick();
                Assert.StartsWith("Oranlar kaydedilemedi: ", mesaj);
                // The file keeps its unreadable content byte for byte, so the rates of the other
                // company in it are not lost.
                Assert.Equal(bozuk, System.IO.File.ReadAllText(dosya));
            }
        }
    }
}
