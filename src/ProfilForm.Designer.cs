using Guna.UI2.WinForms;
using System.Drawing;
using System.Windows.Forms;
namespace ZenvaBex
{
    partial class ProfilForm
    {
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private Label lblBaslik;
        private Label lblAciklama;
        private Label lblAd;
        private Guna2TextBox txtAd;
        private Label lblYakin;
        private Guna2TextBox txtYakin;
        private Label lblUzak;
        private Guna2TextBox txtUzak;
        private CheckBox chkWindows;
        private Label lblKullanici;
        private Guna2TextBox txtKullanici;
        private Label lblSifre;
        private Guna2TextBox txtSifre;
        private Label lblSonuc;
        private Panel pnlAlt;
        private Panel pnlAltCizgi;
        private Guna2Button btnDene;
        private Guna2Button btnKaydet;
        private Guna2Button btnVazgec;

        /// <summary>
        ///  Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            lblBaslik = new Label();
            lblAciklama = new Label();
            lblAd = new Label();
            txtAd = new Guna2TextBox();
            lblYakin = new Label();
            txtYakin = new Guna2TextBox();
            lblUzak = new Label();
            txtUzak = new Guna2TextBox();
            chkWindows = new CheckBox();
            lblKullanici = new Label();
            txtKullanici = new Guna2TextBox();
            lblSifre = new Label();
            txtSifre = new Guna2TextBox();
            lblSonuc = new Label();
            pnlAlt = new Panel();
            pnlAltCizgi = new Panel();
            btnDene = new Guna2Button();
            btnKaydet = new Guna2Button();
            btnVazgec = new Guna2Button();
            pnlAlt.SuspendLayout();
            SuspendLayout();
            //
            // lblBaslik
            //
            lblBaslik.AutoSize = true;
            lblBaslik.Font = new Font("Segoe UI Semibold", 16F);
            lblBaslik.ForeColor = Color.FromArgb(33, 37, 41);
            lblBaslik.Location = new Point(17, 12);
            lblBaslik.Name = "lblBaslik";
            lblBaslik.Size = new Size(140, 30);
            lblBaslik.TabIndex = 0;
            lblBaslik.Text = "Yeni Bağlantı";
            //
            // lblAciklama
            //
            lblAciklama.Font = new Font("Segoe UI", 9F);
            lblAciklama.ForeColor = Color.FromArgb(108, 117, 125);
            lblAciklama.Location = new Point(20, 46);
            lblAciklama.Name = "lblAciklama";
            lblAciklama.Size = new Size(420, 34);
            lblAciklama.TabIndex = 1;
            lblAciklama.Text = "Yakın adres işletmenin kendi ağında, uzak adres işletme dışından bağlanırken kullanılır. Önce son çalışan adres denenir.";
            //
            // lblAd
            //
            lblAd.AutoSize = true;
            lblAd.Font = new Font("Segoe UI Semibold", 8F);
            lblAd.ForeColor = Color.FromArgb(108, 117, 125);
            lblAd.Location = new Point(20, 88);
            lblAd.Name = "lblAd";
            lblAd.Size = new Size(84, 13);
            lblAd.TabIndex = 2;
            lblAd.Text = "BAĞLANTI ADI";
            //
            // txtAd
            //
            txtAd.BorderColor = Color.FromArgb(206, 212, 218);
            txtAd.BorderRadius = 6;
            txtAd.Cursor = Cursors.IBeam;
            txtAd.DefaultText = "";
            txtAd.FocusedState.BorderColor = Color.FromArgb(41, 128, 185);
            txtAd.Font = new Font("Segoe UI", 9.75F);
            txtAd.ForeColor = Color.FromArgb(33, 37, 41);
            txtAd.Location = new Point(20, 104);
            txtAd.MaxLength = 60;
            txtAd.Name = "txtAd";
            txtAd.PlaceholderForeColor = Color.FromArgb(173, 181, 189);
            txtAd.PlaceholderText = "Örn. Merkez Şube";
            txtAd.SelectedText = "";
            txtAd.Size = new Size(420, 32);
            txtAd.TabIndex = 3;
            //
            // lblYakin
            //
            lblYakin.AutoSize = true;
            lblYakin.Font = new Font("Segoe UI Semibold", 8F);
            lblYakin.ForeColor = Color.FromArgb(108, 117, 125);
            lblYakin.Location = new Point(20, 146);
            lblYakin.Name = "lblYakin";
            lblYakin.Size = new Size(160, 13);
            lblYakin.TabIndex = 4;
            lblYakin.Text = "YAKIN ADRES (İŞLETME AĞI)";
            //
            // txtYakin
            //
            txtYakin.BorderColor = Color.FromArgb(206, 212, 218);
            txtYakin.BorderRadius = 6;
            txtYakin.Cursor = Cursors.IBeam;
            txtYakin.DefaultText = "";
            txtYakin.FocusedState.BorderColor = Color.FromArgb(41, 128, 185);
            txtYakin.Font = new Font("Segoe UI", 9.75F);
            txtYakin.ForeColor = Color.FromArgb(33, 37, 41);
            txtYakin.Location = new Point(20, 162);
            txtYakin.MaxLength = 200;
            txtYakin.Name = "txtYakin";
            txtYakin.PlaceholderForeColor = Color.FromArgb(173, 181, 189);
            txtYakin.PlaceholderText = "Örn. 192.168.1.10\\SQLEXPRESS";
            txtYakin.SelectedText = "";
            txtYakin.Size = new Size(420, 32);
            txtYakin.TabIndex = 5;
            //
            // lblUzak
            //
            lblUzak.AutoSize = true;
            lblUzak.Font = new Font("Segoe UI Semibold", 8F);
            lblUzak.ForeColor = Color.FromArgb(108, 117, 125);
            lblUzak.Location = new Point(20, 204);
            lblUzak.Name = "lblUzak";
            lblUzak.Size = new Size(150, 13);
            lblUzak.TabIndex = 6;
            lblUzak.Text = "UZAK ADRES (İNTERNET)";
            //
            // txtUzak
            //
            txtUzak.BorderColor = Color.FromArgb(206, 212, 218);
            txtUzak.BorderRadius = 6;
            txtUzak.Cursor = Cursors.IBeam;
            txtUzak.DefaultText = "";
            txtUzak.FocusedState.BorderColor = Color.FromArgb(41, 128, 185);
            txtUzak.Font = new Font("Segoe UI", 9.75F);
            txtUzak.ForeColor = Color.FromArgb(33, 37, 41);
            txtUzak.Location = new Point(20, 220);
            txtUzak.MaxLength = 200;
            txtUzak.Name = "txtUzak";
            txtUzak.PlaceholderForeColor = Color.FromArgb(173, 181, 189);
            txtUzak.PlaceholderText = "Örn. 203.0.113.34,1433";
            txtUzak.SelectedText = "";
            txtUzak.Size = new Size(420, 32);
            txtUzak.TabIndex = 7;
            //
            // chkWindows
            //
            chkWindows.AutoSize = true;
            chkWindows.Font = new Font("Segoe UI", 9F);
            chkWindows.ForeColor = Color.FromArgb(73, 80, 87);
            chkWindows.Location = new Point(20, 264);
            chkWindows.Name = "chkWindows";
            chkWindows.Size = new Size(250, 19);
            chkWindows.TabIndex = 8;
            chkWindows.Text = "Windows kimlik doğrulaması (şifresiz)";
            chkWindows.UseVisualStyleBackColor = true;
            chkWindows.CheckedChanged += chkWindows_CheckedChanged;
            //
            // lblKullanici
            //
            lblKullanici.AutoSize = true;
            lblKullanici.Font = new Font("Segoe UI Semibold", 8F);
            lblKullanici.ForeColor = Color.FromArgb(108, 117, 125);
            lblKullanici.Location = new Point(20, 292);
            lblKullanici.Name = "lblKullanici";
            lblKullanici.Size = new Size(90, 13);
            lblKullanici.TabIndex = 9;
            lblKullanici.Text = "SQL KULLANICI";
            //
            // txtKullanici
            //
            txtKullanici.BorderColor = Color.FromArgb(206, 212, 218);
            txtKullanici.BorderRadius = 6;
            txtKullanici.Cursor = Cursors.IBeam;
            txtKullanici.DefaultText = "";
            txtKullanici.DisabledState.FillColor = Color.FromArgb(248, 249, 250);
            txtKullanici.FocusedState.BorderColor = Color.FromArgb(41, 128, 185);
            txtKullanici.Font = new Font("Segoe UI", 9.75F);
            txtKullanici.ForeColor = Color.FromArgb(33, 37, 41);
            txtKullanici.Location = new Point(20, 308);
            txtKullanici.MaxLength = 128;
            txtKullanici.Name = "txtKullanici";
            txtKullanici.PlaceholderForeColor = Color.FromArgb(173, 181, 189);
            txtKullanici.PlaceholderText = "";
            txtKullanici.SelectedText = "";
            txtKullanici.Size = new Size(200, 32);
            txtKullanici.TabIndex = 10;
            //
            // lblSifre
            //
            lblSifre.AutoSize = true;
            lblSifre.Font = new Font("Segoe UI Semibold", 8F);
            lblSifre.ForeColor = Color.FromArgb(108, 117, 125);
            lblSifre.Location = new Point(240, 292);
            lblSifre.Name = "lblSifre";
            lblSifre.Size = new Size(70, 13);
            lblSifre.TabIndex = 11;
            lblSifre.Text = "SQL ŞİFRE";
            //
            // txtSifre
            //
            txtSifre.BorderColor = Color.FromArgb(206, 212, 218);
            txtSifre.BorderRadius = 6;
            txtSifre.Cursor = Cursors.IBeam;
            txtSifre.DefaultText = "";
            txtSifre.DisabledState.FillColor = Color.FromArgb(248, 249, 250);
            txtSifre.FocusedState.BorderColor = Color.FromArgb(41, 128, 185);
            txtSifre.Font = new Font("Segoe UI", 9.75F);
            txtSifre.ForeColor = Color.FromArgb(33, 37, 41);
            txtSifre.Location = new Point(240, 308);
            txtSifre.MaxLength = 128;
            txtSifre.Name = "txtSifre";
            txtSifre.PasswordChar = '●';
            txtSifre.PlaceholderForeColor = Color.FromArgb(173, 181, 189);
            txtSifre.PlaceholderText = "";
            txtSifre.SelectedText = "";
            txtSifre.Size = new Size(200, 32);
            txtSifre.TabIndex = 12;
            txtSifre.UseSystemPasswordChar = false;
            //
            // lblSonuc
            //
            lblSonuc.Font = new Font("Segoe UI", 9F);
            lblSonuc.ForeColor = Color.FromArgb(108, 117, 125);
            lblSonuc.Location = new Point(20, 352);
            lblSonuc.Name = "lblSonuc";
            lblSonuc.Size = new Size(420, 48);
            lblSonuc.TabIndex = 13;
            lblSonuc.Text = "Kaydetmeden önce Bağlantıyı Dene ile iki adresi de deneyebilirsiniz.";
            //
            // pnlAlt
            //
            pnlAlt.BackColor = Color.FromArgb(248, 249, 250);
            pnlAlt.Controls.Add(pnlAltCizgi);
            pnlAlt.Controls.Add(btnDene);
            pnlAlt.Controls.Add(btnKaydet);
            pnlAlt.Controls.Add(btnVazgec);
            pnlAlt.Dock = DockStyle.Bottom;
            pnlAlt.Location = new Point(0, 410);
            pnlAlt.Name = "pnlAlt";
            pnlAlt.Size = new Size(460, 60);
            pnlAlt.TabIndex = 14;
            //
            // pnlAltCizgi
            //
            pnlAltCizgi.BackColor = Color.FromArgb(222, 226, 230);
            pnlAltCizgi.Dock = DockStyle.Top;
            pnlAltCizgi.Location = new Point(0, 0);
            pnlAltCizgi.Name = "pnlAltCizgi";
            pnlAltCizgi.Size = new Size(460, 1);
            pnlAltCizgi.TabIndex = 0;
            //
            // btnDene
            //
            btnDene.BorderColor = Color.FromArgb(206, 212, 218);
            btnDene.BorderRadius = 6;
            btnDene.BorderThickness = 1;
            btnDene.Cursor = Cursors.Hand;
            btnDene.DisabledState.BorderColor = Color.FromArgb(233, 236, 239);
            btnDene.DisabledState.FillColor = Color.FromArgb(248, 249, 250);
            btnDene.DisabledState.ForeColor = Color.FromArgb(173, 181, 189);
            btnDene.FillColor = Color.White;
            btnDene.Font = new Font("Segoe UI Semibold", 9.75F);
            btnDene.ForeColor = Color.FromArgb(41, 128, 185);
            btnDene.HoverState.FillColor = Color.FromArgb(241, 245, 249);
            btnDene.Location = new Point(20, 12);
            btnDene.Name = "btnDene";
            btnDene.Size = new Size(150, 36);
            btnDene.TabIndex = 1;
            btnDene.Text = "Bağlantıyı Dene";
            btnDene.Click += btnDene_Click;
            //
            // btnKaydet
            //
            btnKaydet.BorderRadius = 6;
            btnKaydet.Cursor = Cursors.Hand;
            btnKaydet.DisabledState.FillColor = Color.FromArgb(233, 236, 239);
            btnKaydet.DisabledState.ForeColor = Color.FromArgb(173, 181, 189);
            btnKaydet.FillColor = Color.FromArgb(41, 128, 185);
            btnKaydet.Font = new Font("Segoe UI Semibold", 9.75F);
            btnKaydet.ForeColor = Color.White;
            btnKaydet.HoverState.FillColor = Color.FromArgb(31, 97, 141);
            btnKaydet.Location = new Point(196, 12);
            btnKaydet.Name = "btnKaydet";
            btnKaydet.Size = new Size(120, 36);
            btnKaydet.TabIndex = 2;
            btnKaydet.Text = "Kaydet";
            btnKaydet.Click += btnKaydet_Click;
            //
            // btnVazgec
            //
            btnVazgec.BorderColor = Color.FromArgb(206, 212, 218);
            btnVazgec.BorderRadius = 6;
            btnVazgec.BorderThickness = 1;
            btnVazgec.Cursor = Cursors.Hand;
            btnVazgec.DialogResult = DialogResult.Cancel;
            btnVazgec.FillColor = Color.White;
            btnVazgec.Font = new Font("Segoe UI Semibold", 9.75F);
            btnVazgec.ForeColor = Color.FromArgb(73, 80, 87);
            btnVazgec.HoverState.FillColor = Color.FromArgb(241, 245, 249);
            btnVazgec.Location = new Point(320, 12);
            btnVazgec.Name = "btnVazgec";
            btnVazgec.Size = new Size(120, 36);
            btnVazgec.TabIndex = 3;
            btnVazgec.Text = "Vazgeç";
            //
            // ProfilForm
            //
            AcceptButton = btnKaydet;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.White;
            CancelButton = btnVazgec;
            ClientSize = new Size(460, 470);
            Controls.Add(lblSonuc);
            Controls.Add(txtSifre);
            Controls.Add(lblSifre);
            Controls.Add(txtKullanici);
            Controls.Add(lblKullanici);
            Controls.Add(chkWindows);
            Controls.Add(txtUzak);
            Controls.Add(lblUzak);
            Controls.Add(txtYakin);
            Controls.Add(lblYakin);
            Controls.Add(txtAd);
            Controls.Add(lblAd);
            Controls.Add(lblAciklama);
            Controls.Add(lblBaslik);
            Controls.Add(pnlAlt);
            Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ProfilForm";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Bağlantı";
            pnlAlt.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
