using System;
using System.Drawing;
using System.Windows.Forms;
using Guna.UI2.WinForms;
using Guna.UI2.WinForms.Enums;

namespace ZenvaBex
{
    /// <summary>
    /// Salt-okunur raporlar ekranı. Solda gruplanmış rapor menüsü, sağda filtre
    /// şeridi, özet kart şeridi ve rapor tablosu.
    /// </summary>
    public partial class RaporlarForm : Form
    {
        /// <summary>
        /// cmbDepo, cmbTur, cmbGorunum and cmbMusteri share one position, so they overlap if shown
        /// together.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblBaslik = new System.Windows.Forms.Label();
            this.lblAciklama = new System.Windows.Forms.Label();
            this.pnlRozet = new Guna.UI2.WinForms.Guna2Panel();
            this.lblRozet = new System.Windows.Forms.Label();
            this.kartMenu = new Guna.UI2.WinForms.Guna2Panel();
            this.lblMenuSatis = new System.Windows.Forms.Label();
            this.btnRaporPanel = new Guna.UI2.WinForms.Guna2Button();
            this.btnRaporCiro = new Guna.UI2.WinForms.Guna2Button();
            this.btnRaporOdeme = new Guna.UI2.WinForms.Guna2Button();
            this.btnRaporUrun = new Guna.UI2.WinForms.Guna2Button();
            this.btnRaporKanal = new Guna.UI2.WinForms.Guna2Button();
            this.btnRaporPersonel = new Guna.UI2.WinForms.Guna2Button();
            this.btnRaporIptal = new Guna.UI2.WinForms.Guna2Button();
            this.btnRaporSaat = new Guna.UI2.WinForms.Guna2Button();
            this.btnRaporMusteri = new Guna.UI2.WinForms.Guna2Button();
            this.lblMenuStok = new System.Windows.Forms.Label();
            this.btnRaporStok = new Guna.UI2.WinForms.Guna2Button();
            this.btnRaporMaliyet = new Guna.UI2.WinForms.Guna2Button();
            this.btnRaporFire = new Guna.UI2.WinForms.Guna2Button();
            this.btnRaporMasraf = new Guna.UI2.WinForms.Guna2Button();
            this.btnRaporKontrol = new Guna.UI2.WinForms.Guna2Button();
            this.pnlMenuCizgi = new System.Windows.Forms.Panel();
            this.lblMenuVeritabani = new System.Windows.Forms.Label();
            this.cmbVeritabani = new Guna.UI2.WinForms.Guna2ComboBox();
            this.lblRaporBaslik = new System.Windows.Forms.Label();
            this.lblRaporAciklama = new System.Windows.Forms.Label();
            this.kartFiltre = new Guna.UI2.WinForms.Guna2Panel();
            this.lblBaslangic = new System.Windows.Forms.Label();
            this.dtBaslangic = new Guna.UI2.WinForms.Guna2DateTimePicker();
            this.lblBitis = new System.Windows.Forms.Label();
            this.dtBitis = new Guna.UI2.WinForms.Guna2DateTimePicker();
            this.lblDepo = new System.Windows.Forms.Label();
            this.cmbDepo = new Guna.UI2.WinForms.Guna2ComboBox();
            this.lblTur = new System.Windows.Forms.Label();
            this.cmbTur = new Guna.UI2.WinForms.Guna2ComboBox();
            this.lblFiyat = new System.Windows.Forms.Label();
            this.cmbFiyat = new Guna.UI2.WinForms.Guna2ComboBox();
            this.lblKarsilastir = new System.Windows.Forms.Label();
            this.cmbKarsilastir = new Guna.UI2.WinForms.Guna2ComboBox();
            this.lblGorunum = new System.Windows.Forms.Label();
            this.cmbGorunum = new Guna.UI2.WinForms.Guna2ComboBox();
            this.lblStok = new System.Windows.Forms.Label();
            this.cmbStok = new Guna.UI2.WinForms.Guna2ComboBox();
            this.lblMusteri = new System.Windows.Forms.Label();
            this.cmbMusteri = new Guna.UI2.WinForms.Guna2ComboBox();
            this.btnGetir = new Guna.UI2.WinForms.Guna2Button();
            this.pnlOzet = new System.Windows.Forms.FlowLayoutPanel();
            this.txtAra = new Guna.UI2.WinForms.Guna2TextBox();
            this.lblBilgi = new System.Windows.Forms.Label();
            this.btnExcel = new Guna.UI2.WinForms.Guna2Button();
            this.btnYazdir = new Guna.UI2.WinForms.Guna2Button();
            this.btnGeri = new Guna.UI2.WinForms.Guna2Button();
            this.btnSubeler = new Guna.UI2.WinForms.Guna2Button();
            this.cmbSube = new Guna.UI2.WinForms.Guna2ComboBox();
            this.btnMasrafHaric = new Guna.UI2.WinForms.Guna2Button();
            this.kartTablo = new Guna.UI2.WinForms.Guna2Panel();
            this.lblBos = new System.Windows.Forms.Label();
            this.dgvRapor = new System.Windows.Forms.DataGridView();
            this.ozetPaneli = new OzetPaneli();
            this.pnlRozet.SuspendLayout();
            this.kartMenu.SuspendLayout();
            this.kartFiltre.SuspendLayout();
            this.kartTablo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvRapor)).BeginInit();
            this.SuspendLayout();
            //
            // lblBaslik
            //
            this.lblBaslik.AutoSize = true;
            this.lblBaslik.BackColor = Color.White;
            this.lblBaslik.Font = new Font("Segoe UI Semibold", 16F);
            this.lblBaslik.ForeColor = Color.FromArgb(33, 37, 41);
            this.lblBaslik.Location = new System.Drawing.Point(17, 12);
            this.lblBaslik.Name = "lblBaslik";
            this.lblBaslik.Size = new System.Drawing.Size(90, 30);
            this.lblBaslik.TabIndex = 0;
            this.lblBaslik.Text = "Raporlar";
            //
            // lblAciklama
            //
            this.lblAciklama.AutoSize = true;
            this.lblAciklama.BackColor = Color.White;
            this.lblAciklama.Font = new Font("Segoe UI", 9F);
            this.lblAciklama.ForeColor = Color.FromArgb(108, 117, 125);
            this.lblAciklama.Location = new System.Drawing.Point(20, 48);
            this.lblAciklama.Name = "lblAciklama";
            this.lblAciklama.Size = new System.Drawing.Size(440, 15);
            this.lblAciklama.TabIndex = 1;
            this.lblAciklama.Text = "Satış, stok ve maliyet raporları. Veriler yalnızca okunur.";
            //
            // pnlRozet
            //
            this.pnlRozet.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlRozet.BackColor = Color.Transparent;
            this.pnlRozet.BorderRadius = 13;
            this.pnlRozet.Controls.Add(this.lblRozet);
            this.pnlRozet.FillColor = Color.FromArgb(231, 241, 255);
            this.pnlRozet.Location = new System.Drawing.Point(900, 22);
            this.pnlRozet.Name = "pnlRozet";
            this.pnlRozet.Size = new System.Drawing.Size(220, 28);
            this.pnlRozet.TabIndex = 2;
            //
            // lblRozet
            //
            this.lblRozet.BackColor = Color.Transparent;
            this.lblRozet.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblRozet.Font = new Font("Segoe UI Semibold", 8.5F);
            this.lblRozet.ForeColor = Color.FromArgb(31, 97, 141);
            this.lblRozet.Location = new System.Drawing.Point(0, 0);
            this.lblRozet.Name = "lblRozet";
            this.lblRozet.Size = new System.Drawing.Size(220, 28);
            this.lblRozet.TabIndex = 0;
            this.lblRozet.Text = "●  Veritabanı";
            this.lblRozet.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            //
            // kartMenu — raporlar artık gruplanmış sol menüde
            //
            this.kartMenu.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.kartMenu.AutoScroll = true;
            this.kartMenu.BackColor = Color.Transparent;
            this.kartMenu.BorderColor = Color.FromArgb(222, 226, 230);
            this.kartMenu.BorderRadius = 8;
            this.kartMenu.BorderThickness = 1;
            this.kartMenu.Controls.Add(this.btnRaporPanel);
            this.kartMenu.Controls.Add(this.lblMenuSatis);
            this.kartMenu.Controls.Add(this.btnRaporCiro);
            this.kartMenu.Controls.Add(this.btnRaporOdeme);
            this.kartMenu.Controls.Add(this.btnRaporUrun);
            this.kartMenu.Controls.Add(this.btnRaporKanal);
            this.kartMenu.Controls.Add(this.btnRaporPersonel);
            this.kartMenu.Controls.Add(this.btnRaporIptal);
            this.kartMenu.Controls.Add(this.btnRaporSaat);
            this.kartMenu.Controls.Add(this.btnRaporMusteri);
            this.kartMenu.Controls.Add(this.lblMenuStok);
            this.kartMenu.Controls.Add(this.btnRaporStok);
            this.kartMenu.Controls.Add(this.btnRaporMaliyet);
            this.kartMenu.Controls.Add(this.btnRaporFire);
            this.kartMenu.Controls.Add(this.btnRaporMasraf);
            this.kartMenu.Controls.Add(this.btnRaporKontrol);
            this.kartMenu.Controls.Add(this.pnlMenuCizgi);
            this.kartMenu.Controls.Add(this.lblMenuVeritabani);
            this.kartMenu.Controls.Add(this.cmbVeritabani);
            this.kartMenu.FillColor = Color.FromArgb(248, 249, 250);
            this.kartMenu.Location = new System.Drawing.Point(20, 84);
            this.kartMenu.Name = "kartMenu";
            this.kartMenu.Size = new System.Drawing.Size(220, 616);
            this.kartMenu.TabIndex = 3;
            //
            // lblMenuSatis
            //
            this.lblMenuSatis.AutoSize = true;
            this.lblMenuSatis.BackColor = Color.FromArgb(248, 249, 250);
            this.lblMenuSatis.Font = new Font("Segoe UI Semibold", 8F);
            this.lblMenuSatis.ForeColor = Color.FromArgb(108, 117, 125);
            this.lblMenuSatis.Location = new System.Drawing.Point(16, 52);
            this.lblMenuSatis.Name = "lblMenuSatis";
            this.lblMenuSatis.Size = new System.Drawing.Size(37, 13);
            this.lblMenuSatis.TabIndex = 0;
            this.lblMenuSatis.Text = "SATIŞ";
            //
            // btnRaporPanel
            //
            this.btnRaporPanel.BackColor = Color.FromArgb(248, 249, 250);
            this.btnRaporPanel.BorderRadius = 6;
            this.btnRaporPanel.ButtonMode = ButtonMode.RadioButton;
            this.btnRaporPanel.CheckedState.CustomBorderColor = Color.FromArgb(41, 128, 185);
            this.btnRaporPanel.CheckedState.FillColor = Color.FromArgb(231, 241, 255);
            this.btnRaporPanel.CheckedState.ForeColor = Color.FromArgb(31, 97, 141);
            this.btnRaporPanel.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnRaporPanel.CustomBorderColor = Color.FromArgb(248, 249, 250);
            this.btnRaporPanel.CustomBorderThickness = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.btnRaporPanel.FillColor = Color.FromArgb(248, 249, 250);
            this.btnRaporPanel.Font = new Font("Segoe UI Semibold", 9.75F);
            this.btnRaporPanel.ForeColor = Color.FromArgb(33, 37, 41);
            this.btnRaporPanel.HoverState.FillColor = Color.FromArgb(233, 236, 239);
            this.btnRaporPanel.HoverState.ForeColor = Color.FromArgb(33, 37, 41);
            this.btnRaporPanel.Location = new System.Drawing.Point(8, 10);
            this.btnRaporPanel.Name = "btnRaporPanel";
            this.btnRaporPanel.Size = new System.Drawing.Size(204, 32);
            this.btnRaporPanel.TabIndex = 0;
            this.btnRaporPanel.Text = "Genel Bakış";
            this.btnRaporPanel.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            this.btnRaporPanel.TextOffset = new System.Drawing.Point(8, 0);
            this.btnRaporPanel.Click += new System.EventHandler(this.MenuDugmesi_Click);
            //
            // btnRaporCiro
            //
            this.btnRaporCiro.BackColor = Color.FromArgb(248, 249, 250);
            this.btnRaporCiro.BorderRadius = 6;
            this.btnRaporCiro.ButtonMode = ButtonMode.RadioButton;
            this.btnRaporCiro.CheckedState.CustomBorderColor = Color.FromArgb(41, 128, 185);
            this.btnRaporCiro.CheckedState.FillColor = Color.FromArgb(231, 241, 255);
            this.btnRaporCiro.CheckedState.ForeColor = Color.FromArgb(31, 97, 141);
            this.btnRaporCiro.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnRaporCiro.CustomBorderColor = Color.FromArgb(248, 249, 250);
            this.btnRaporCiro.CustomBorderThickness = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.btnRaporCiro.FillColor = Color.FromArgb(248, 249, 250);
            this.btnRaporCiro.Font = new Font("Segoe UI", 9.75F);
            this.btnRaporCiro.ForeColor = Color.FromArgb(33, 37, 41);
            this.btnRaporCiro.HoverState.FillColor = Color.FromArgb(233, 236, 239);
            this.btnRaporCiro.HoverState.ForeColor = Color.FromArgb(33, 37, 41);
            this.btnRaporCiro.Location = new System.Drawing.Point(8, 70);
            this.btnRaporCiro.Name = "btnRaporCiro";
            this.btnRaporCiro.Size = new System.Drawing.Size(204, 32);
            this.btnRaporCiro.TabIndex = 1;
            this.btnRaporCiro.Text = "Günlük Ciro";
            this.btnRaporCiro.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            this.btnRaporCiro.TextOffset = new System.Drawing.Point(8, 0);
            this.btnRaporCiro.Click += new System.EventHandler(this.MenuDugmesi_Click);
            //
            // btnRaporOdeme
            //
            this.btnRaporOdeme.BackColor = Color.FromArgb(248, 249, 250);
            this.btnRaporOdeme.BorderRadius = 6;
            this.btnRaporOdeme.ButtonMode = ButtonMode.RadioButton;
            this.btnRaporOdeme.CheckedState.CustomBorderColor = Color.FromArgb(41, 128, 185);
            this.btnRaporOdeme.CheckedState.FillColor = Color.FromArgb(231, 241, 255);
            this.btnRaporOdeme.CheckedState.ForeColor = Color.FromArgb(31, 97, 141);
            this.btnRaporOdeme.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnRaporOdeme.CustomBorderColor = Color.FromArgb(248, 249, 250);
            this.btnRaporOdeme.CustomBorderThickness = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.btnRaporOdeme.FillColor = Color.FromArgb(248, 249, 250);
            this.btnRaporOdeme.Font = new Font("Segoe UI", 9.75F);
            this.btnRaporOdeme.ForeColor = Color.FromArgb(33, 37, 41);
            this.btnRaporOdeme.HoverState.FillColor = Color.FromArgb(233, 236, 239);
            this.btnRaporOdeme.HoverState.ForeColor = Color.FromArgb(33, 37, 41);
            this.btnRaporOdeme.Location = new System.Drawing.Point(8, 104);
            this.btnRaporOdeme.Name = "btnRaporOdeme";
            this.btnRaporOdeme.Size = new System.Drawing.Size(204, 32);
            this.btnRaporOdeme.TabIndex = 2;
            this.btnRaporOdeme.Text = "Ödeme Türleri";
            this.btnRaporOdeme.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            this.btnRaporOdeme.TextOffset = new System.Drawing.Point(8, 0);
            this.btnRaporOdeme.Click += new System.EventHandler(this.MenuDugmesi_Click);
            //
            // btnRaporUrun
            //
            this.btnRaporUrun.BackColor = Color.FromArgb(248, 249, 250);
            this.btnRaporUrun.BorderRadius = 6;
            this.btnRaporUrun.ButtonMode = ButtonMode.RadioButton;
            this.btnRaporUrun.CheckedState.CustomBorderColor = Color.FromArgb(41, 128, 185);
            this.btnRaporUrun.CheckedState.FillColor = Color.FromArgb(231, 241, 255);
            this.btnRaporUrun.CheckedState.ForeColor = Color.FromArgb(31, 97, 141);
            this.btnRaporUrun.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnRaporUrun.CustomBorderColor = Color.FromArgb(248, 249, 250);
            this.btnRaporUrun.CustomBorderThickness = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.btnRaporUrun.FillColor = Color.FromArgb(248, 249, 250);
            this.btnRaporUrun.Font = new Font("Segoe UI", 9.75F);
            this.btnRaporUrun.ForeColor = Color.FromArgb(33, 37, 41);
            this.btnRaporUrun.HoverState.FillColor = Color.FromArgb(233, 236, 239);
            this.btnRaporUrun.HoverState.ForeColor = Color.FromArgb(33, 37, 41);
            this.btnRaporUrun.Location = new System.Drawing.Point(8, 138);
            this.btnRaporUrun.Name = "btnRaporUrun";
            this.btnRaporUrun.Size = new System.Drawing.Size(204, 32);
            this.btnRaporUrun.TabIndex = 3;
            this.btnRaporUrun.Text = "En Çok Satan Ürünler";
            this.btnRaporUrun.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            this.btnRaporUrun.TextOffset = new System.Drawing.Point(8, 0);
            this.btnRaporUrun.Click += new System.EventHandler(this.MenuDugmesi_Click);
            //
            // btnRaporKanal
            //
            this.btnRaporKanal.BackColor = Color.FromArgb(248, 249, 250);
            this.btnRaporKanal.BorderRadius = 6;
            this.btnRaporKanal.ButtonMode = ButtonMode.RadioButton;
            this.btnRaporKanal.CheckedState.CustomBorderColor = Color.FromArgb(41, 128, 185);
            this.btnRaporKanal.CheckedState.FillColor = Color.FromArgb(231, 241, 255);
            this.btnRaporKanal.CheckedState.ForeColor = Color.FromArgb(31, 97, 141);
            this.btnRaporKanal.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnRaporKanal.CustomBorderColor = Color.FromArgb(248, 249, 250);
            this.btnRaporKanal.CustomBorderThickness = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.btnRaporKanal.FillColor = Color.FromArgb(248, 249, 250);
            this.btnRaporKanal.Font = new Font("Segoe UI", 9.75F);
            this.btnRaporKanal.ForeColor = Color.FromArgb(33, 37, 41);
            this.btnRaporKanal.HoverState.FillColor = Color.FromArgb(233, 236, 239);
            this.btnRaporKanal.HoverState.ForeColor = Color.FromArgb(33, 37, 41);
            this.btnRaporKanal.Location = new System.Drawing.Point(8, 172);
            this.btnRaporKanal.Name = "btnRaporKanal";
            this.btnRaporKanal.Size = new System.Drawing.Size(204, 32);
            this.btnRaporKanal.TabIndex = 11;
            this.btnRaporKanal.Text = "Satış Kanalları";
            this.btnRaporKanal.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            this.btnRaporKanal.TextOffset = new System.Drawing.Point(8, 0);
            this.btnRaporKanal.Click += new System.EventHandler(this.MenuDugmesi_Click);
            //
            // btnRaporPersonel
            //
            this.btnRaporPersonel.BackColor = Color.FromArgb(248, 249, 250);
            this.btnRaporPersonel.BorderRadius = 6;
            this.btnRaporPersonel.ButtonMode = ButtonMode.RadioButton;
            this.btnRaporPersonel.CheckedState.CustomBorderColor = Color.FromArgb(41, 128, 185);
            this.btnRaporPersonel.CheckedState.FillColor = Color.FromArgb(231, 241, 255);
            this.btnRaporPersonel.CheckedState.ForeColor = Color.FromArgb(31, 97, 141);
            this.btnRaporPersonel.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnRaporPersonel.CustomBorderColor = Color.FromArgb(248, 249, 250);
            this.btnRaporPersonel.CustomBorderThickness = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.btnRaporPersonel.FillColor = Color.FromArgb(248, 249, 250);
            this.btnRaporPersonel.Font = new Font("Segoe UI", 9.75F);
            this.btnRaporPersonel.ForeColor = Color.FromArgb(33, 37, 41);
            this.btnRaporPersonel.HoverState.FillColor = Color.FromArgb(233, 236, 239);
            this.btnRaporPersonel.HoverState.ForeColor = Color.FromArgb(33, 37, 41);
            this.btnRaporPersonel.Location = new System.Drawing.Point(8, 206);
            this.btnRaporPersonel.Name = "btnRaporPersonel";
            this.btnRaporPersonel.Size = new System.Drawing.Size(204, 32);
            this.btnRaporPersonel.TabIndex = 16;
            this.btnRaporPersonel.Text = "Personel Satışları";
            this.btnRaporPersonel.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            this.btnRaporPersonel.TextOffset = new System.Drawing.Point(8, 0);
            this.btnRaporPersonel.Click += new System.EventHandler(this.MenuDugmesi_Click);
            //
            // btnRaporIptal
            //
            this.btnRaporIptal.BackColor = Color.FromArgb(248, 249, 250);
            this.btnRaporIptal.BorderRadius = 6;
            this.btnRaporIptal.ButtonMode = ButtonMode.RadioButton;
            this.btnRaporIptal.CheckedState.CustomBorderColor = Color.FromArgb(41, 128, 185);
            this.btnRaporIptal.CheckedState.FillColor = Color.FromArgb(231, 241, 255);
            this.btnRaporIptal.CheckedState.ForeColor = Color.FromArgb(31, 97, 141);
            this.btnRaporIptal.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnRaporIptal.CustomBorderColor = Color.FromArgb(248, 249, 250);
            this.btnRaporIptal.CustomBorderThickness = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.btnRaporIptal.FillColor = Color.FromArgb(248, 249, 250);
            this.btnRaporIptal.Font = new Font("Segoe UI", 9.75F);
            this.btnRaporIptal.ForeColor = Color.FromArgb(33, 37, 41);
            this.btnRaporIptal.HoverState.FillColor = Color.FromArgb(233, 236, 239);
            this.btnRaporIptal.HoverState.ForeColor = Color.FromArgb(33, 37, 41);
            this.btnRaporIptal.Location = new System.Drawing.Point(8, 240);
            this.btnRaporIptal.Name = "btnRaporIptal";
            this.btnRaporIptal.Size = new System.Drawing.Size(204, 32);
            this.btnRaporIptal.TabIndex = 12;
            this.btnRaporIptal.Text = "İptal / İkram / Zayi";
            this.btnRaporIptal.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            this.btnRaporIptal.TextOffset = new System.Drawing.Point(8, 0);
            this.btnRaporIptal.Click += new System.EventHandler(this.MenuDugmesi_Click);
            //
            // btnRaporSaat
            //
            this.btnRaporSaat.BackColor = Color.FromArgb(248, 249, 250);
            this.btnRaporSaat.BorderRadius = 6;
            this.btnRaporSaat.ButtonMode = ButtonMode.RadioButton;
            this.btnRaporSaat.CheckedState.CustomBorderColor = Color.FromArgb(41, 128, 185);
            this.btnRaporSaat.CheckedState.FillColor = Color.FromArgb(231, 241, 255);
            this.btnRaporSaat.CheckedState.ForeColor = Color.FromArgb(31, 97, 141);
            this.btnRaporSaat.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnRaporSaat.CustomBorderColor = Color.FromArgb(248, 249, 250);
            this.btnRaporSaat.CustomBorderThickness = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.btnRaporSaat.FillColor = Color.FromArgb(248, 249, 250);
            this.btnRaporSaat.Font = new Font("Segoe UI", 9.75F);
            this.btnRaporSaat.ForeColor = Color.FromArgb(33, 37, 41);
            this.btnRaporSaat.HoverState.FillColor = Color.FromArgb(233, 236, 239);
            this.btnRaporSaat.HoverState.ForeColor = Color.FromArgb(33, 37, 41);
            this.btnRaporSaat.Location = new System.Drawing.Point(8, 274);
            this.btnRaporSaat.Name = "btnRaporSaat";
            this.btnRaporSaat.Size = new System.Drawing.Size(204, 32);
            this.btnRaporSaat.TabIndex = 13;
            this.btnRaporSaat.Text = "Saatlik Yoğunluk";
            this.btnRaporSaat.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            this.btnRaporSaat.TextOffset = new System.Drawing.Point(8, 0);
            this.btnRaporSaat.Click += new System.EventHandler(this.MenuDugmesi_Click);
            //
            // btnRaporMusteri
            //
            this.btnRaporMusteri.BackColor = Color.FromArgb(248, 249, 250);
            this.btnRaporMusteri.BorderRadius = 6;
            this.btnRaporMusteri.ButtonMode = ButtonMode.RadioButton;
            this.btnRaporMusteri.CheckedState.CustomBorderColor = Color.FromArgb(41, 128, 185);
            this.btnRaporMusteri.CheckedState.FillColor = Color.FromArgb(231, 241, 255);
            this.btnRaporMusteri.CheckedState.ForeColor = Color.FromArgb(31, 97, 141);
            this.btnRaporMusteri.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnRaporMusteri.CustomBorderColor = Color.FromArgb(248, 249, 250);
            this.btnRaporMusteri.CustomBorderThickness = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.btnRaporMusteri.FillColor = Color.FromArgb(248, 249, 250);
            this.btnRaporMusteri.Font = new Font("Segoe UI", 9.75F);
            this.btnRaporMusteri.ForeColor = Color.FromArgb(33, 37, 41);
            this.btnRaporMusteri.HoverState.FillColor = Color.FromArgb(233, 236, 239);
            this.btnRaporMusteri.HoverState.ForeColor = Color.FromArgb(33, 37, 41);
            this.btnRaporMusteri.Location = new System.Drawing.Point(8, 308);
            this.btnRaporMusteri.Name = "btnRaporMusteri";
            this.btnRaporMusteri.Size = new System.Drawing.Size(204, 32);
            this.btnRaporMusteri.TabIndex = 14;
            this.btnRaporMusteri.Text = "Müşteriler / Açık Hesap";
            this.btnRaporMusteri.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            this.btnRaporMusteri.TextOffset = new System.Drawing.Point(8, 0);
            this.btnRaporMusteri.Click += new System.EventHandler(this.MenuDugmesi_Click);
            //
            // lblMenuStok
            //
            this.lblMenuStok.AutoSize = true;
            this.lblMenuStok.BackColor = Color.FromArgb(248, 249, 250);
            this.lblMenuStok.Font = new Font("Segoe UI Semibold", 8F);
            this.lblMenuStok.ForeColor = Color.FromArgb(108, 117, 125);
            this.lblMenuStok.Location = new System.Drawing.Point(16, 352);
            this.lblMenuStok.Name = "lblMenuStok";
            this.lblMenuStok.Size = new System.Drawing.Size(92, 13);
            this.lblMenuStok.TabIndex = 4;
            this.lblMenuStok.Text = "STOK VE MALİYET";
            //
            // btnRaporStok
            //
            this.btnRaporStok.BackColor = Color.FromArgb(248, 249, 250);
            this.btnRaporStok.BorderRadius = 6;
            this.btnRaporStok.ButtonMode = ButtonMode.RadioButton;
            this.btnRaporStok.CheckedState.CustomBorderColor = Color.FromArgb(41, 128, 185);
            this.btnRaporStok.CheckedState.FillColor = Color.FromArgb(231, 241, 255);
            this.btnRaporStok.CheckedState.ForeColor = Color.FromArgb(31, 97, 141);
            this.btnRaporStok.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnRaporStok.CustomBorderColor = Color.FromArgb(248, 249, 250);
            this.btnRaporStok.CustomBorderThickness = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.btnRaporStok.FillColor = Color.FromArgb(248, 249, 250);
            this.btnRaporStok.Font = new Font("Segoe UI", 9.75F);
            this.btnRaporStok.ForeColor = Color.FromArgb(33, 37, 41);
            this.btnRaporStok.HoverState.FillColor = Color.FromArgb(233, 236, 239);
            this.btnRaporStok.HoverState.ForeColor = Color.FromArgb(33, 37, 41);
            this.btnRaporStok.Location = new System.Drawing.Point(8, 370);
            this.btnRaporStok.Name = "btnRaporStok";
            this.btnRaporStok.Size = new System.Drawing.Size(204, 32);
            this.btnRaporStok.TabIndex = 5;
            this.btnRaporStok.Text = "Stok Durumu";
            this.btnRaporStok.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            this.btnRaporStok.TextOffset = new System.Drawing.Point(8, 0);
            this.btnRaporStok.Click += new System.EventHandler(this.MenuDugmesi_Click);
            //
            // btnRaporMaliyet
            //
            this.btnRaporMaliyet.BackColor = Color.FromArgb(248, 249, 250);
            this.btnRaporMaliyet.BorderRadius = 6;
            this.btnRaporMaliyet.ButtonMode = ButtonMode.RadioButton;
            this.btnRaporMaliyet.CheckedState.CustomBorderColor = Color.FromArgb(41, 128, 185);
            this.btnRaporMaliyet.CheckedState.FillColor = Color.FromArgb(231, 241, 255);
            this.btnRaporMaliyet.CheckedState.ForeColor = Color.FromArgb(31, 97, 141);
            this.btnRaporMaliyet.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnRaporMaliyet.CustomBorderColor = Color.FromArgb(248, 249, 250);
            this.btnRaporMaliyet.CustomBorderThickness = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.btnRaporMaliyet.FillColor = Color.FromArgb(248, 249, 250);
            this.btnRaporMaliyet.Font = new Font("Segoe UI", 9.75F);
            this.btnRaporMaliyet.ForeColor = Color.FromArgb(33, 37, 41);
            this.btnRaporMaliyet.HoverState.FillColor = Color.FromArgb(233, 236, 239);
            this.btnRaporMaliyet.HoverState.ForeColor = Color.FromArgb(33, 37, 41);
            this.btnRaporMaliyet.Location = new System.Drawing.Point(8, 404);
            this.btnRaporMaliyet.Name = "btnRaporMaliyet";
            this.btnRaporMaliyet.Size = new System.Drawing.Size(204, 32);
            this.btnRaporMaliyet.TabIndex = 6;
            this.btnRaporMaliyet.Text = "Maliyet ve Kârlılık";
            this.btnRaporMaliyet.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            this.btnRaporMaliyet.TextOffset = new System.Drawing.Point(8, 0);
            this.btnRaporMaliyet.Click += new System.EventHandler(this.MenuDugmesi_Click);
            //
            // btnRaporKontrol
            //
            this.btnRaporKontrol.BackColor = Color.FromArgb(248, 249, 250);
            this.btnRaporKontrol.BorderRadius = 6;
            this.btnRaporKontrol.ButtonMode = ButtonMode.RadioButton;
            this.btnRaporKontrol.CheckedState.CustomBorderColor = Color.FromArgb(41, 128, 185);
            this.btnRaporKontrol.CheckedState.FillColor = Color.FromArgb(231, 241, 255);
            this.btnRaporKontrol.CheckedState.ForeColor = Color.FromArgb(31, 97, 141);
            this.btnRaporKontrol.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnRaporKontrol.CustomBorderColor = Color.FromArgb(248, 249, 250);
            this.btnRaporKontrol.CustomBorderThickness = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.btnRaporKontrol.FillColor = Color.FromArgb(248, 249, 250);
            this.btnRaporKontrol.Font = new Font("Segoe UI", 9.75F);
            this.btnRaporKontrol.ForeColor = Color.FromArgb(33, 37, 41);
            this.btnRaporKontrol.HoverState.FillColor = Color.FromArgb(233, 236, 239);
            this.btnRaporKontrol.HoverState.ForeColor = Color.FromArgb(33, 37, 41);
            this.btnRaporKontrol.Location = new System.Drawing.Point(8, 506);
            this.btnRaporKontrol.Name = "btnRaporKontrol";
            this.btnRaporKontrol.Size = new System.Drawing.Size(204, 32);
            this.btnRaporKontrol.TabIndex = 7;
            this.btnRaporKontrol.Text = "Veri Kontrolü";
            this.btnRaporKontrol.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            this.btnRaporKontrol.TextOffset = new System.Drawing.Point(8, 0);
            this.btnRaporKontrol.Click += new System.EventHandler(this.MenuDugmesi_Click);
            //
            // btnRaporFire
            //
            this.btnRaporFire.BackColor = Color.FromArgb(248, 249, 250);
            this.btnRaporFire.BorderRadius = 6;
            this.btnRaporFire.ButtonMode = ButtonMode.RadioButton;
            this.btnRaporFire.CheckedState.CustomBorderColor = Color.FromArgb(41, 128, 185);
            this.btnRaporFire.CheckedState.FillColor = Color.FromArgb(231, 241, 255);
            this.btnRaporFire.CheckedState.ForeColor = Color.FromArgb(31, 97, 141);
            this.btnRaporFire.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnRaporFire.CustomBorderColor = Color.FromArgb(248, 249, 250);
            this.btnRaporFire.CustomBorderThickness = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.btnRaporFire.FillColor = Color.FromArgb(248, 249, 250);
            this.btnRaporFire.Font = new Font("Segoe UI", 9.75F);
            this.btnRaporFire.ForeColor = Color.FromArgb(33, 37, 41);
            this.btnRaporFire.HoverState.FillColor = Color.FromArgb(233, 236, 239);
            this.btnRaporFire.HoverState.ForeColor = Color.FromArgb(33, 37, 41);
            this.btnRaporFire.Location = new System.Drawing.Point(8, 438);
            this.btnRaporFire.Name = "btnRaporFire";
            this.btnRaporFire.Size = new System.Drawing.Size(204, 32);
            this.btnRaporFire.TabIndex = 7;
            this.btnRaporFire.Text = "Fire ve Kayıp";
            this.btnRaporFire.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            this.btnRaporFire.TextOffset = new System.Drawing.Point(8, 0);
            this.btnRaporFire.Click += new System.EventHandler(this.MenuDugmesi_Click);
            //
            // btnRaporMasraf
            //
            this.btnRaporMasraf.BackColor = Color.FromArgb(248, 249, 250);
            this.btnRaporMasraf.BorderRadius = 6;
            this.btnRaporMasraf.ButtonMode = ButtonMode.RadioButton;
            this.btnRaporMasraf.CheckedState.CustomBorderColor = Color.FromArgb(41, 128, 185);
            this.btnRaporMasraf.CheckedState.FillColor = Color.FromArgb(231, 241, 255);
            this.btnRaporMasraf.CheckedState.ForeColor = Color.FromArgb(31, 97, 141);
            this.btnRaporMasraf.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnRaporMasraf.CustomBorderColor = Color.FromArgb(248, 249, 250);
            this.btnRaporMasraf.CustomBorderThickness = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.btnRaporMasraf.FillColor = Color.FromArgb(248, 249, 250);
            this.btnRaporMasraf.Font = new Font("Segoe UI", 9.75F);
            this.btnRaporMasraf.ForeColor = Color.FromArgb(33, 37, 41);
            this.btnRaporMasraf.HoverState.FillColor = Color.FromArgb(233, 236, 239);
            this.btnRaporMasraf.HoverState.ForeColor = Color.FromArgb(33, 37, 41);
            this.btnRaporMasraf.Location = new System.Drawing.Point(8, 472);
            this.btnRaporMasraf.Name = "btnRaporMasraf";
            this.btnRaporMasraf.Size = new System.Drawing.Size(204, 32);
            this.btnRaporMasraf.TabIndex = 7;
            this.btnRaporMasraf.Text = "Masraflar";
            this.btnRaporMasraf.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            this.btnRaporMasraf.TextOffset = new System.Drawing.Point(8, 0);
            this.btnRaporMasraf.Click += new System.EventHandler(this.MenuDugmesi_Click);
            //
            // pnlMenuCizgi — ayırıcı çizgi
            //
            this.pnlMenuCizgi.BackColor = Color.FromArgb(222, 226, 230);
            this.pnlMenuCizgi.Location = new System.Drawing.Point(16, 550);
            this.pnlMenuCizgi.Name = "pnlMenuCizgi";
            this.pnlMenuCizgi.Size = new System.Drawing.Size(188, 1);
            this.pnlMenuCizgi.TabIndex = 7;
            //
            // lblMenuVeritabani + cmbVeritabani — Menünün en altında
            //
            this.lblMenuVeritabani.AutoSize = true;
            this.lblMenuVeritabani.BackColor = Color.FromArgb(248, 249, 250);
            this.lblMenuVeritabani.Font = new Font("Segoe UI Semibold", 8F);
            this.lblMenuVeritabani.ForeColor = Color.FromArgb(108, 117, 125);
            this.lblMenuVeritabani.Location = new System.Drawing.Point(16, 560);
            this.lblMenuVeritabani.Name = "lblMenuVeritabani";
            this.lblMenuVeritabani.Size = new System.Drawing.Size(67, 13);
            this.lblMenuVeritabani.TabIndex = 8;
            this.lblMenuVeritabani.Text = "VERİTABANI";
            //
            // cmbVeritabani
            //
            this.cmbVeritabani.BackColor = Color.Transparent;
            this.cmbVeritabani.BorderColor = Color.FromArgb(206, 212, 218);
            this.cmbVeritabani.BorderRadius = 6;
            this.cmbVeritabani.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cmbVeritabani.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbVeritabani.FocusedColor = Color.FromArgb(41, 128, 185);
            this.cmbVeritabani.FocusedState.BorderColor = Color.FromArgb(41, 128, 185);
            this.cmbVeritabani.Font = new Font("Segoe UI", 8.75F);
            this.cmbVeritabani.ForeColor = Color.FromArgb(33, 37, 41);
            this.cmbVeritabani.ItemHeight = 28;
            this.cmbVeritabani.Location = new System.Drawing.Point(12, 578);
            this.cmbVeritabani.Name = "cmbVeritabani";
            this.cmbVeritabani.Size = new System.Drawing.Size(196, 34);
            this.cmbVeritabani.TabIndex = 9;
            this.cmbVeritabani.SelectedIndexChanged += new System.EventHandler(this.cmbVeritabani_SelectedIndexChanged);
            //
            // lblRaporBaslik
            //
            this.lblRaporBaslik.AutoSize = true;
            this.lblRaporBaslik.BackColor = Color.White;
            this.lblRaporBaslik.Font = new Font("Segoe UI Semibold", 13F);
            this.lblRaporBaslik.ForeColor = Color.FromArgb(33, 37, 41);
            this.lblRaporBaslik.Location = new System.Drawing.Point(254, 80);
            this.lblRaporBaslik.Name = "lblRaporBaslik";
            this.lblRaporBaslik.Size = new System.Drawing.Size(105, 25);
            this.lblRaporBaslik.TabIndex = 4;
            this.lblRaporBaslik.Text = "Günlük Ciro";
            //
            // lblRaporAciklama
            //
            this.lblRaporAciklama.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblRaporAciklama.AutoEllipsis = true;
            this.lblRaporAciklama.BackColor = Color.White;
            this.lblRaporAciklama.Font = new Font("Segoe UI", 8.75F);
            this.lblRaporAciklama.ForeColor = Color.FromArgb(108, 117, 125);
            this.lblRaporAciklama.Location = new System.Drawing.Point(256, 108);
            this.lblRaporAciklama.Name = "lblRaporAciklama";
            this.lblRaporAciklama.Size = new System.Drawing.Size(864, 18);
            this.lblRaporAciklama.TabIndex = 5;
            this.lblRaporAciklama.Text = "Açıklama";
            //
            // kartFiltre — seçilen raporun filtreleri
            //
            this.kartFiltre.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.kartFiltre.BackColor = Color.Transparent;
            this.kartFiltre.BorderColor = Color.FromArgb(222, 226, 230);
            this.kartFiltre.BorderRadius = 8;
            this.kartFiltre.BorderThickness = 1;
            this.kartFiltre.Controls.Add(this.lblBaslangic);
            this.kartFiltre.Controls.Add(this.dtBaslangic);
            this.kartFiltre.Controls.Add(this.lblBitis);
            this.kartFiltre.Controls.Add(this.dtBitis);
            this.kartFiltre.Controls.Add(this.lblDepo);
            this.kartFiltre.Controls.Add(this.cmbDepo);
            this.kartFiltre.Controls.Add(this.lblTur);
            this.kartFiltre.Controls.Add(this.cmbTur);
            this.kartFiltre.Controls.Add(this.lblFiyat);
            this.kartFiltre.Controls.Add(this.cmbFiyat);
            this.kartFiltre.Controls.Add(this.lblKarsilastir);
            this.kartFiltre.Controls.Add(this.cmbKarsilastir);
            this.kartFiltre.Controls.Add(this.lblGorunum);
            this.kartFiltre.Controls.Add(this.cmbGorunum);
            this.kartFiltre.Controls.Add(this.lblStok);
            this.kartFiltre.Controls.Add(this.cmbStok);
            this.kartFiltre.Controls.Add(this.lblMusteri);
            this.kartFiltre.Controls.Add(this.cmbMusteri);
            this.kartFiltre.Controls.Add(this.btnGetir);
            this.kartFiltre.FillColor = Color.FromArgb(248, 249, 250);
            this.kartFiltre.Location = new System.Drawing.Point(256, 134);
            this.kartFiltre.Name = "kartFiltre";
            this.kartFiltre.Size = new System.Drawing.Size(864, 66);
            this.kartFiltre.TabIndex = 6;
            //
            // lblBaslangic
            //
            this.lblBaslangic.AutoSize = true;
            this.lblBaslangic.BackColor = Color.FromArgb(248, 249, 250);
            this.lblBaslangic.Font = new Font("Segoe UI Semibold", 8F);
            this.lblBaslangic.ForeColor = Color.FromArgb(108, 117, 125);
            this.lblBaslangic.Location = new System.Drawing.Point(14, 8);
            this.lblBaslangic.Name = "lblBaslangic";
            this.lblBaslangic.Size = new System.Drawing.Size(63, 13);
            this.lblBaslangic.TabIndex = 0;
            this.lblBaslangic.Text = "BAŞLANGIÇ";
            //
            // dtBaslangic
            //
            this.dtBaslangic.BackColor = Color.Transparent;
            this.dtBaslangic.BorderColor = Color.FromArgb(206, 212, 218);
            this.dtBaslangic.BorderRadius = 6;
            this.dtBaslangic.BorderThickness = 1;
            this.dtBaslangic.Checked = true;
            this.dtBaslangic.CheckedState.BorderColor = Color.FromArgb(206, 212, 218);
            this.dtBaslangic.CheckedState.FillColor = Color.White;
            this.dtBaslangic.CustomFormat = "dd.MM.yyyy";
            this.dtBaslangic.FillColor = Color.White;
            this.dtBaslangic.Font = new Font("Segoe UI", 9F);
            this.dtBaslangic.ForeColor = Color.FromArgb(33, 37, 41);
            this.dtBaslangic.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtBaslangic.Location = new System.Drawing.Point(12, 26);
            this.dtBaslangic.Name = "dtBaslangic";
            this.dtBaslangic.Size = new System.Drawing.Size(128, 30);
            this.dtBaslangic.TabIndex = 1;
            this.dtBaslangic.Value = new DateTime(2026, 1, 1, 0, 0, 0, 0);
            //
            // lblBitis
            //
            this.lblBitis.AutoSize = true;
            this.lblBitis.BackColor = Color.FromArgb(248, 249, 250);
            this.lblBitis.Font = new Font("Segoe UI Semibold", 8F);
            this.lblBitis.ForeColor = Color.FromArgb(108, 117, 125);
            this.lblBitis.Location = new System.Drawing.Point(154, 8);
            this.lblBitis.Name = "lblBitis";
            this.lblBitis.Size = new System.Drawing.Size(33, 13);
            this.lblBitis.TabIndex = 2;
            this.lblBitis.Text = "BİTİŞ";
            //
            // dtBitis
            //
            this.dtBitis.BackColor = Color.Transparent;
            this.dtBitis.BorderColor = Color.FromArgb(206, 212, 218);
            this.dtBitis.BorderRadius = 6;
            this.dtBitis.BorderThickness = 1;
            this.dtBitis.Checked = true;
            this.dtBitis.CheckedState.BorderColor = Color.FromArgb(206, 212, 218);
            this.dtBitis.CheckedState.FillColor = Color.White;
            this.dtBitis.CustomFormat = "dd.MM.yyyy";
            this.dtBitis.FillColor = Color.White;
            this.dtBitis.Font = new Font("Segoe UI", 9F);
            this.dtBitis.ForeColor = Color.FromArgb(33, 37, 41);
            this.dtBitis.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtBitis.Location = new System.Drawing.Point(152, 26);
            this.dtBitis.Name = "dtBitis";
            this.dtBitis.Size = new System.Drawing.Size(128, 30);
            this.dtBitis.TabIndex = 3;
            this.dtBitis.Value = new DateTime(2026, 1, 1, 0, 0, 0, 0);
            //
            // lblDepo
            //
            this.lblDepo.AutoSize = true;
            this.lblDepo.BackColor = Color.FromArgb(248, 249, 250);
            this.lblDepo.Font = new Font("Segoe UI Semibold", 8F);
            this.lblDepo.ForeColor = Color.FromArgb(108, 117, 125);
            this.lblDepo.Location = new System.Drawing.Point(294, 8);
            this.lblDepo.Name = "lblDepo";
            this.lblDepo.Size = new System.Drawing.Size(35, 13);
            this.lblDepo.TabIndex = 4;
            this.lblDepo.Text = "DEPO";
            //
            // cmbDepo
            //
            this.cmbDepo.BackColor = Color.Transparent;
            this.cmbDepo.BorderColor = Color.FromArgb(206, 212, 218);
            this.cmbDepo.BorderRadius = 6;
            this.cmbDepo.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cmbDepo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbDepo.FocusedColor = Color.FromArgb(41, 128, 185);
            this.cmbDepo.FocusedState.BorderColor = Color.FromArgb(41, 128, 185);
            this.cmbDepo.Font = new Font("Segoe UI", 9F);
            this.cmbDepo.ForeColor = Color.FromArgb(33, 37, 41);
            this.cmbDepo.ItemHeight = 24;
            this.cmbDepo.Location = new System.Drawing.Point(292, 26);
            this.cmbDepo.Name = "cmbDepo";
            this.cmbDepo.Size = new System.Drawing.Size(140, 30);
            this.cmbDepo.TabIndex = 5;
            //
            // lblTur
            //
            this.lblTur.AutoSize = true;
            this.lblTur.BackColor = Color.FromArgb(248, 249, 250);
            this.lblTur.Font = new Font("Segoe UI Semibold", 8F);
            this.lblTur.ForeColor = Color.FromArgb(108, 117, 125);
            this.lblTur.Location = new System.Drawing.Point(294, 8);
            this.lblTur.Name = "lblTur";
            this.lblTur.Size = new System.Drawing.Size(27, 13);
            this.lblTur.TabIndex = 9;
            this.lblTur.Text = "TÜR";
            //
            // cmbTur
            //
            this.cmbTur.BackColor = Color.Transparent;
            this.cmbTur.BorderColor = Color.FromArgb(206, 212, 218);
            this.cmbTur.BorderRadius = 6;
            this.cmbTur.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cmbTur.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbTur.FocusedColor = Color.FromArgb(41, 128, 185);
            this.cmbTur.FocusedState.BorderColor = Color.FromArgb(41, 128, 185);
            this.cmbTur.Font = new Font("Segoe UI", 9F);
            this.cmbTur.ForeColor = Color.FromArgb(33, 37, 41);
            this.cmbTur.ItemHeight = 24;
            this.cmbTur.Location = new System.Drawing.Point(292, 26);
            this.cmbTur.Name = "cmbTur";
            this.cmbTur.Size = new System.Drawing.Size(160, 30);
            this.cmbTur.TabIndex = 10;
            this.cmbTur.SelectedIndexChanged += new System.EventHandler(this.cmbTur_SelectedIndexChanged);
            //
            // lblFiyat
            //
            this.lblFiyat.AutoSize = true;
            this.lblFiyat.BackColor = Color.FromArgb(248, 249, 250);
            this.lblFiyat.Font = new Font("Segoe UI Semibold", 8F);
            this.lblFiyat.ForeColor = Color.FromArgb(108, 117, 125);
            this.lblFiyat.Location = new System.Drawing.Point(518, 8);
            this.lblFiyat.Name = "lblFiyat";
            this.lblFiyat.Size = new System.Drawing.Size(36, 13);
            this.lblFiyat.TabIndex = 9;
            this.lblFiyat.Text = "FİYAT";
            //
            // lblKarsilastir
            //
            this.lblKarsilastir.AutoSize = true;
            this.lblKarsilastir.BackColor = Color.FromArgb(248, 249, 250);
            this.lblKarsilastir.Font = new Font("Segoe UI Semibold", 8F);
            this.lblKarsilastir.ForeColor = Color.FromArgb(108, 117, 125);
            this.lblKarsilastir.Location = new System.Drawing.Point(518, 8);
            this.lblKarsilastir.Name = "lblKarsilastir";
            this.lblKarsilastir.Size = new System.Drawing.Size(74, 13);
            this.lblKarsilastir.TabIndex = 9;
            this.lblKarsilastir.Text = "KARŞILAŞTIR";
            //
            // cmbFiyat
            //
            this.cmbFiyat.BackColor = Color.Transparent;
            this.cmbFiyat.BorderColor = Color.FromArgb(206, 212, 218);
            this.cmbFiyat.BorderRadius = 6;
            this.cmbFiyat.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cmbFiyat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbFiyat.FocusedColor = Color.FromArgb(41, 128, 185);
            this.cmbFiyat.FocusedState.BorderColor = Color.FromArgb(41, 128, 185);
            this.cmbFiyat.Font = new Font("Segoe UI", 9F);
            this.cmbFiyat.ForeColor = Color.FromArgb(33, 37, 41);
            this.cmbFiyat.ItemHeight = 24;
            this.cmbFiyat.Location = new System.Drawing.Point(516, 26);
            this.cmbFiyat.Name = "cmbFiyat";
            this.cmbFiyat.Size = new System.Drawing.Size(180, 30);
            this.cmbFiyat.TabIndex = 10;
            this.cmbFiyat.SelectedIndexChanged += new System.EventHandler(this.cmbFiyat_SelectedIndexChanged);
            //
            // cmbKarsilastir
            //
            this.cmbKarsilastir.BackColor = Color.Transparent;
            this.cmbKarsilastir.BorderColor = Color.FromArgb(206, 212, 218);
            this.cmbKarsilastir.BorderRadius = 6;
            this.cmbKarsilastir.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cmbKarsilastir.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbKarsilastir.FocusedColor = Color.FromArgb(41, 128, 185);
            this.cmbKarsilastir.FocusedState.BorderColor = Color.FromArgb(41, 128, 185);
            this.cmbKarsilastir.Font = new Font("Segoe UI", 9F);
            this.cmbKarsilastir.ForeColor = Color.FromArgb(33, 37, 41);
            this.cmbKarsilastir.ItemHeight = 24;
            this.cmbKarsilastir.Location = new System.Drawing.Point(516, 26);
            this.cmbKarsilastir.Name = "cmbKarsilastir";
            this.cmbKarsilastir.Size = new System.Drawing.Size(180, 30);
            this.cmbKarsilastir.TabIndex = 10;
            this.cmbKarsilastir.SelectedIndexChanged += new System.EventHandler(this.cmbKarsilastir_SelectedIndexChanged);
            //
            // lblGorunum
            //
            this.lblGorunum.AutoSize = true;
            this.lblGorunum.BackColor = Color.FromArgb(248, 249, 250);
            this.lblGorunum.Font = new Font("Segoe UI Semibold", 8F);
            this.lblGorunum.ForeColor = Color.FromArgb(108, 117, 125);
            this.lblGorunum.Location = new System.Drawing.Point(294, 8);
            this.lblGorunum.Name = "lblGorunum";
            this.lblGorunum.Size = new System.Drawing.Size(58, 13);
            this.lblGorunum.TabIndex = 11;
            this.lblGorunum.Text = "GÖRÜNÜM";
            //
            // cmbGorunum
            //
            this.cmbGorunum.BackColor = Color.Transparent;
            this.cmbGorunum.BorderColor = Color.FromArgb(206, 212, 218);
            this.cmbGorunum.BorderRadius = 6;
            this.cmbGorunum.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cmbGorunum.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbGorunum.FocusedColor = Color.FromArgb(41, 128, 185);
            this.cmbGorunum.FocusedState.BorderColor = Color.FromArgb(41, 128, 185);
            this.cmbGorunum.Font = new Font("Segoe UI", 9F);
            this.cmbGorunum.ForeColor = Color.FromArgb(33, 37, 41);
            this.cmbGorunum.ItemHeight = 24;
            this.cmbGorunum.Location = new System.Drawing.Point(292, 26);
            this.cmbGorunum.Name = "cmbGorunum";
            this.cmbGorunum.Size = new System.Drawing.Size(210, 30);
            this.cmbGorunum.TabIndex = 12;
            this.cmbGorunum.SelectedIndexChanged += new System.EventHandler(this.cmbGorunum_SelectedIndexChanged);
            //
            // lblStok
            //
            this.lblStok.AutoSize = true;
            this.lblStok.BackColor = Color.FromArgb(248, 249, 250);
            this.lblStok.Font = new Font("Segoe UI Semibold", 8F);
            this.lblStok.ForeColor = Color.FromArgb(108, 117, 125);
            this.lblStok.Location = new System.Drawing.Point(446, 8);
            this.lblStok.Name = "lblStok";
            this.lblStok.Size = new System.Drawing.Size(33, 13);
            this.lblStok.TabIndex = 6;
            this.lblStok.Text = "STOK";
            //
            // cmbStok
            //
            this.cmbStok.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbStok.BackColor = Color.Transparent;
            this.cmbStok.BorderColor = Color.FromArgb(206, 212, 218);
            this.cmbStok.BorderRadius = 6;
            this.cmbStok.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cmbStok.DropDownHeight = 400;
            this.cmbStok.DropDownWidth = 460;
            this.cmbStok.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbStok.FocusedColor = Color.FromArgb(41, 128, 185);
            this.cmbStok.FocusedState.BorderColor = Color.FromArgb(41, 128, 185);
            this.cmbStok.Font = new Font("Segoe UI", 9F);
            this.cmbStok.ForeColor = Color.FromArgb(33, 37, 41);
            this.cmbStok.IntegralHeight = false;
            this.cmbStok.ItemHeight = 24;
            this.cmbStok.Location = new System.Drawing.Point(444, 26);
            this.cmbStok.Name = "cmbStok";
            this.cmbStok.Size = new System.Drawing.Size(254, 30);
            this.cmbStok.TabIndex = 7;
            //
            // lblMusteri
            //
            this.lblMusteri.AutoSize = true;
            this.lblMusteri.BackColor = Color.FromArgb(248, 249, 250);
            this.lblMusteri.Font = new Font("Segoe UI Semibold", 8F);
            this.lblMusteri.ForeColor = Color.FromArgb(108, 117, 125);
            this.lblMusteri.Location = new System.Drawing.Point(294, 8);
            this.lblMusteri.Name = "lblMusteri";
            this.lblMusteri.Size = new System.Drawing.Size(50, 13);
            this.lblMusteri.TabIndex = 13;
            this.lblMusteri.Text = "MÜŞTERİ";
            //
            // cmbMusteri
            //
            this.cmbMusteri.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbMusteri.BackColor = Color.Transparent;
            this.cmbMusteri.BorderColor = Color.FromArgb(206, 212, 218);
            this.cmbMusteri.BorderRadius = 6;
            this.cmbMusteri.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cmbMusteri.DropDownHeight = 400;
            this.cmbMusteri.DropDownWidth = 460;
            this.cmbMusteri.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbMusteri.FocusedColor = Color.FromArgb(41, 128, 185);
            this.cmbMusteri.FocusedState.BorderColor = Color.FromArgb(41, 128, 185);
            this.cmbMusteri.Font = new Font("Segoe UI", 9F);
            this.cmbMusteri.ForeColor = Color.FromArgb(33, 37, 41);
            this.cmbMusteri.IntegralHeight = false;
            this.cmbMusteri.ItemHeight = 24;
            this.cmbMusteri.Location = new System.Drawing.Point(292, 26);
            this.cmbMusteri.Name = "cmbMusteri";
            this.cmbMusteri.Size = new System.Drawing.Size(406, 30);
            this.cmbMusteri.TabIndex = 14;
            //
            // btnGetir
            //
            this.btnGetir.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnGetir.BorderRadius = 6;
            this.btnGetir.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnGetir.DisabledState.FillColor = Color.FromArgb(233, 236, 239);
            this.btnGetir.DisabledState.ForeColor = Color.FromArgb(173, 181, 189);
            this.btnGetir.FillColor = Color.FromArgb(41, 128, 185);
            this.btnGetir.Font = new Font("Segoe UI Semibold", 9.75F);
            this.btnGetir.ForeColor = Color.White;
            this.btnGetir.HoverState.FillColor = Color.FromArgb(31, 97, 141);
            this.btnGetir.Location = new System.Drawing.Point(712, 18);
            this.btnGetir.Name = "btnGetir";
            this.btnGetir.Size = new System.Drawing.Size(138, 36);
            this.btnGetir.TabIndex = 8;
            this.btnGetir.Text = "Raporu Getir";
            this.btnGetir.Click += new System.EventHandler(this.btnGetir_Click);
            //
            // pnlOzet — özet kartları şeridi
            //
            this.pnlOzet.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlOzet.BackColor = Color.White;
            this.pnlOzet.Location = new System.Drawing.Point(256, 210);
            this.pnlOzet.Margin = new System.Windows.Forms.Padding(0);
            this.pnlOzet.Name = "pnlOzet";
            this.pnlOzet.Size = new System.Drawing.Size(864, 64);
            this.pnlOzet.TabIndex = 7;
            this.pnlOzet.WrapContents = false;
            //
            // txtAra + lblBilgi
            //
            this.txtAra.BorderColor = Color.FromArgb(206, 212, 218);
            this.txtAra.BorderRadius = 6;
            this.txtAra.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.txtAra.DefaultText = "";
            this.txtAra.FocusedState.BorderColor = Color.FromArgb(41, 128, 185);
            this.txtAra.Font = new Font("Segoe UI", 9F);
            this.txtAra.ForeColor = Color.FromArgb(33, 37, 41);
            this.txtAra.Location = new System.Drawing.Point(256, 284);
            this.txtAra.Name = "txtAra";
            this.txtAra.PlaceholderForeColor = Color.FromArgb(173, 181, 189);
            this.txtAra.PlaceholderText = "Tabloda ara…";
            this.txtAra.SelectedText = "";
            this.txtAra.Size = new System.Drawing.Size(240, 32);
            this.txtAra.TabIndex = 8;
            this.txtAra.TextChanged += new System.EventHandler(this.txtAra_TextChanged);
            this.lblBilgi.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblBilgi.AutoEllipsis = true;
            this.lblBilgi.BackColor = Color.White;
            this.lblBilgi.Font = new Font("Segoe UI", 8.75F);
            this.lblBilgi.ForeColor = Color.FromArgb(108, 117, 125);
            this.lblBilgi.Location = new System.Drawing.Point(508, 284);
            this.lblBilgi.Name = "lblBilgi";
            this.lblBilgi.Size = new System.Drawing.Size(336, 32);
            this.lblBilgi.TabIndex = 9;
            this.lblBilgi.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // btnExcel + btnYazdir
            //
            this.btnExcel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnExcel.BorderColor = Color.FromArgb(206, 212, 218);
            this.btnExcel.BorderRadius = 6;
            this.btnExcel.BorderThickness = 1;
            this.btnExcel.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnExcel.DisabledState.BorderColor = Color.FromArgb(233, 236, 239);
            this.btnExcel.DisabledState.FillColor = Color.FromArgb(248, 249, 250);
            this.btnExcel.DisabledState.ForeColor = Color.FromArgb(173, 181, 189);
            this.btnExcel.FillColor = Color.White;
            this.btnExcel.Font = new Font("Segoe UI Semibold", 9.75F);
            this.btnExcel.ForeColor = Color.FromArgb(25, 135, 84);
            this.btnExcel.HoverState.BorderColor = Color.FromArgb(25, 135, 84);
            this.btnExcel.HoverState.FillColor = Color.FromArgb(241, 245, 249);
            this.btnExcel.Location = new System.Drawing.Point(980, 284);
            this.btnExcel.Name = "btnExcel";
            this.btnExcel.Size = new System.Drawing.Size(140, 32);
            this.btnExcel.TabIndex = 10;
            this.btnExcel.Text = "Excel'e Aktar";
            this.btnExcel.Click += new System.EventHandler(this.btnExcel_Click);
            this.btnYazdir.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnYazdir.BorderColor = Color.FromArgb(206, 212, 218);
            this.btnYazdir.BorderRadius = 6;
            this.btnYazdir.BorderThickness = 1;
            this.btnYazdir.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnYazdir.DisabledState.BorderColor = Color.FromArgb(233, 236, 239);
            this.btnYazdir.DisabledState.FillColor = Color.FromArgb(248, 249, 250);
            this.btnYazdir.DisabledState.ForeColor = Color.FromArgb(173, 181, 189);
            this.btnYazdir.FillColor = Color.White;
            this.btnYazdir.Font = new Font("Segoe UI Semibold", 9.75F);
            this.btnYazdir.ForeColor = Color.FromArgb(31, 97, 141);
            this.btnYazdir.HoverState.BorderColor = Color.FromArgb(31, 97, 141);
            this.btnYazdir.HoverState.FillColor = Color.FromArgb(241, 245, 249);
            this.btnYazdir.Location = new System.Drawing.Point(852, 284);
            this.btnYazdir.Name = "btnYazdir";
            this.btnYazdir.Size = new System.Drawing.Size(120, 32);
            this.btnYazdir.TabIndex = 30;
            this.btnYazdir.Text = "Yazdır / PDF";
            this.btnYazdir.Click += new System.EventHandler(this.btnYazdir_Click);
            //
            // btnGeri — listeye dönüş, varsayılan olarak gizli
            //
            this.btnGeri.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnGeri.BorderColor = Color.FromArgb(206, 212, 218);
            this.btnGeri.BorderRadius = 6;
            this.btnGeri.BorderThickness = 1;
            this.btnGeri.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnGeri.DisabledState.BorderColor = Color.FromArgb(233, 236, 239);
            this.btnGeri.DisabledState.FillColor = Color.FromArgb(248, 249, 250);
            this.btnGeri.DisabledState.ForeColor = Color.FromArgb(173, 181, 189);
            this.btnGeri.FillColor = Color.White;
            this.btnGeri.Font = new Font("Segoe UI Semibold", 9F);
            this.btnGeri.ForeColor = Color.FromArgb(31, 97, 141);
            this.btnGeri.HoverState.BorderColor = Color.FromArgb(31, 97, 141);
            this.btnGeri.HoverState.FillColor = Color.FromArgb(241, 245, 249);
            this.btnGeri.Location = new System.Drawing.Point(930, 78);
            this.btnGeri.Name = "btnGeri";
            this.btnGeri.Size = new System.Drawing.Size(190, 28);
            this.btnGeri.TabIndex = 15;
            this.btnGeri.Text = "‹ Listeye dön";
            this.btnGeri.Visible = false;
            this.btnGeri.Click += new System.EventHandler(this.btnGeri_Click);
            //
            // btnSubeler + cmbSube
            //
            this.btnSubeler.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSubeler.BorderColor = Color.FromArgb(206, 212, 218);
            this.btnSubeler.BorderRadius = 6;
            this.btnSubeler.BorderThickness = 1;
            this.btnSubeler.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnSubeler.DisabledState.BorderColor = Color.FromArgb(233, 236, 239);
            this.btnSubeler.DisabledState.FillColor = Color.FromArgb(248, 249, 250);
            this.btnSubeler.DisabledState.ForeColor = Color.FromArgb(173, 181, 189);
            this.btnSubeler.FillColor = Color.White;
            this.btnSubeler.Font = new Font("Segoe UI Semibold", 9F);
            this.btnSubeler.ForeColor = Color.FromArgb(31, 97, 141);
            this.btnSubeler.HoverState.BorderColor = Color.FromArgb(31, 97, 141);
            this.btnSubeler.HoverState.FillColor = Color.FromArgb(241, 245, 249);
            this.btnSubeler.Location = new System.Drawing.Point(730, 22);
            this.btnSubeler.Name = "btnSubeler";
            this.btnSubeler.Size = new System.Drawing.Size(160, 28);
            this.btnSubeler.TabIndex = 17;
            this.btnSubeler.Text = "Şube Karşılaştırma";
            this.btnSubeler.Click += new System.EventHandler(this.btnSubeler_Click);
            this.cmbSube.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbSube.BackColor = Color.Transparent;
            this.cmbSube.BorderColor = Color.FromArgb(206, 212, 218);
            this.cmbSube.BorderRadius = 6;
            this.cmbSube.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cmbSube.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbSube.FocusedColor = Color.FromArgb(41, 128, 185);
            this.cmbSube.FocusedState.BorderColor = Color.FromArgb(41, 128, 185);
            this.cmbSube.Font = new Font("Segoe UI", 9F);
            this.cmbSube.ForeColor = Color.FromArgb(33, 37, 41);
            this.cmbSube.ItemHeight = 22;
            this.cmbSube.Location = new System.Drawing.Point(510, 21);
            this.cmbSube.Name = "cmbSube";
            this.cmbSube.Size = new System.Drawing.Size(210, 28);
            this.cmbSube.TabIndex = 18;
            this.cmbSube.Visible = false;
            this.cmbSube.SelectedIndexChanged += new System.EventHandler(this.cmbSube_SelectedIndexChanged);
            //
            // btnMasrafHaric
            //
            this.btnMasrafHaric.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnMasrafHaric.BorderColor = Color.FromArgb(206, 212, 218);
            this.btnMasrafHaric.BorderRadius = 6;
            this.btnMasrafHaric.BorderThickness = 1;
            this.btnMasrafHaric.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnMasrafHaric.DisabledState.BorderColor = Color.FromArgb(233, 236, 239);
            this.btnMasrafHaric.DisabledState.FillColor = Color.FromArgb(248, 249, 250);
            this.btnMasrafHaric.DisabledState.ForeColor = Color.FromArgb(173, 181, 189);
            this.btnMasrafHaric.FillColor = Color.White;
            this.btnMasrafHaric.Font = new Font("Segoe UI Semibold", 9F);
            this.btnMasrafHaric.ForeColor = Color.FromArgb(31, 97, 141);
            this.btnMasrafHaric.HoverState.BorderColor = Color.FromArgb(31, 97, 141);
            this.btnMasrafHaric.HoverState.FillColor = Color.FromArgb(241, 245, 249);
            this.btnMasrafHaric.Location = new System.Drawing.Point(930, 78);
            this.btnMasrafHaric.Name = "btnMasrafHaric";
            this.btnMasrafHaric.Size = new System.Drawing.Size(190, 28);
            this.btnMasrafHaric.TabIndex = 17;
            this.btnMasrafHaric.Text = "Net kâra katılmayanlar…";
            this.btnMasrafHaric.Visible = false;
            this.btnMasrafHaric.Click += new System.EventHandler(this.btnMasrafHaric_Click);
            //
            // kartTablo
            //
            this.kartTablo.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.kartTablo.BackColor = Color.Transparent;
            this.kartTablo.BorderColor = Color.FromArgb(222, 226, 230);
            this.kartTablo.BorderRadius = 8;
            this.kartTablo.BorderThickness = 1;
            this.kartTablo.Controls.Add(this.lblBos);
            this.kartTablo.Controls.Add(this.dgvRapor);
            this.kartTablo.Controls.Add(this.ozetPaneli);
            this.kartTablo.FillColor = Color.White;
            this.kartTablo.Location = new System.Drawing.Point(256, 326);
            this.kartTablo.Name = "kartTablo";
            this.kartTablo.Padding = new Padding(2, 8, 2, 8);
            this.kartTablo.Size = new System.Drawing.Size(864, 374);
            this.kartTablo.TabIndex = 11;
            //
            // ozetPaneli
            //
            this.ozetPaneli.BackColor = Color.White;
            this.ozetPaneli.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ozetPaneli.Location = new System.Drawing.Point(2, 8);
            this.ozetPaneli.Name = "ozetPaneli";
            this.ozetPaneli.Size = new System.Drawing.Size(860, 358);
            this.ozetPaneli.TabIndex = 2;
            this.ozetPaneli.Visible = false;
            //
            // lblBos
            //
            this.lblBos.BackColor = Color.White;
            this.lblBos.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblBos.Font = new Font("Segoe UI", 9.75F);
            this.lblBos.ForeColor = Color.FromArgb(108, 117, 125);
            this.lblBos.Location = new System.Drawing.Point(2, 8);
            this.lblBos.Name = "lblBos";
            this.lblBos.Size = new System.Drawing.Size(860, 358);
            this.lblBos.TabIndex = 1;
            this.lblBos.Text = "Tarih aralığını seçip Raporu Getir'e basın.";
            this.lblBos.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            //
            // dgvRapor
            //
            this.dgvRapor.AllowUserToAddRows = false;
            this.dgvRapor.AllowUserToDeleteRows = false;
            this.dgvRapor.AllowUserToResizeRows = false;
            this.dgvRapor.BackgroundColor = Color.White;
            this.dgvRapor.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dgvRapor.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.SingleHorizontal;
            this.dgvRapor.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.dgvRapor.ColumnHeadersHeight = 38;
            this.dgvRapor.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dgvRapor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvRapor.EnableHeadersVisualStyles = false;
            this.dgvRapor.GridColor = Color.FromArgb(233, 236, 239);
            this.dgvRapor.Location = new System.Drawing.Point(2, 8);
            this.dgvRapor.Name = "dgvRapor";
            this.dgvRapor.ReadOnly = true;
            this.dgvRapor.RowHeadersVisible = false;
            this.dgvRapor.RowTemplate.Height = 32;
            this.dgvRapor.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvRapor.Size = new System.Drawing.Size(860, 358);
            this.dgvRapor.TabIndex = 0;
            this.dgvRapor.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvRapor_CellDoubleClick);
            this.dgvRapor.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.dgvRapor_CellFormatting);
            this.dgvRapor.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.dgvRapor_CellPainting);
            this.dgvRapor.DataBindingComplete += new System.Windows.Forms.DataGridViewBindingCompleteEventHandler(this.dgvRapor_DataBindingComplete);
            //
            // RaporlarForm
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.ClientSize = new System.Drawing.Size(1140, 720);
            this.Controls.Add(this.kartTablo);
            this.Controls.Add(this.btnExcel);
            this.Controls.Add(this.btnYazdir);
            this.Controls.Add(this.btnGeri);
            this.Controls.Add(this.btnSubeler);
            this.Controls.Add(this.cmbSube);
            this.Controls.Add(this.btnMasrafHaric);
            this.Controls.Add(this.lblBilgi);
            this.Controls.Add(this.txtAra);
            this.Controls.Add(this.pnlOzet);
            this.Controls.Add(this.kartFiltre);
            this.Controls.Add(this.lblRaporAciklama);
            this.Controls.Add(this.lblRaporBaslik);
            this.Controls.Add(this.kartMenu);
            this.Controls.Add(this.pnlRozet);
            this.Controls.Add(this.lblAciklama);
            this.Controls.Add(this.lblBaslik);
            this.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.MinimumSize = new System.Drawing.Size(1000, 700);
            this.Name = "RaporlarForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Raporlar";
            this.pnlRozet.ResumeLayout(false);
            this.kartMenu.ResumeLayout(false);
            this.kartMenu.PerformLayout();
            this.kartFiltre.ResumeLayout(false);
            this.kartFiltre.PerformLayout();
            this.kartTablo.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvRapor)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
