using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Guna.UI2.WinForms;

namespace ZenvaBex
{
    public partial class BaskiOnizlemeForm
    {
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Panel pnlUst;
        private System.Windows.Forms.Label lblBaslik;
        private System.Windows.Forms.Label lblAlt;
        private Guna2ComboBox cmbYon;
        private Guna2Button btnOnceki;
        private System.Windows.Forms.Label lblSayfa;
        private Guna2Button btnSonraki;
        private Guna2ComboBox cmbYakinlik;
        private Guna2Button btnPdf;
        private Guna2Button btnYazdir;
        private System.Windows.Forms.Panel pnlCizgi;
        private System.Windows.Forms.Panel pnlSayfa;
        private BaskiSayfasi sayfaGorunumu;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            pnlUst = new Panel();
            lblBaslik = new Label();
            lblAlt = new Label();
            cmbYon = new Guna2ComboBox();
            btnOnceki = new Guna2Button();
            lblSayfa = new Label();
            btnSonraki = new Guna2Button();
            cmbYakinlik = new Guna2ComboBox();
            btnPdf = new Guna2Button();
            btnYazdir = new Guna2Button();
            pnlCizgi = new Panel();
            pnlSayfa = new Panel();
            sayfaGorunumu = new BaskiSayfasi();
            pnlUst.SuspendLayout();
            pnlSayfa.SuspendLayout();
            SuspendLayout();
            // 
            // pnlUst
            // 
            pnlUst.BackColor = Color.White;
            pnlUst.Controls.Add(lblBaslik);
            pnlUst.Controls.Add(lblAlt);
            pnlUst.Controls.Add(cmbYon);
            pnlUst.Controls.Add(btnOnceki);
            pnlUst.Controls.Add(lblSayfa);
            pnlUst.Controls.Add(btnSonraki);
            pnlUst.Controls.Add(cmbYakinlik);
            pnlUst.Controls.Add(btnPdf);
            pnlUst.Controls.Add(btnYazdir);
            pnlUst.Controls.Add(pnlCizgi);
            pnlUst.Dock = DockStyle.Top;
            pnlUst.Location = new Point(0, 0);
            pnlUst.Name = "pnlUst";
            pnlUst.Size = new Size(1100, 66);
            pnlUst.TabIndex = 0;
            // 
            // lblBaslik
            // 
            lblBaslik.AutoSize = true;
            lblBaslik.Font = new Font("Segoe UI Semibold", 14F);
            lblBaslik.ForeColor = Color.FromArgb(33, 37, 41);
            lblBaslik.Location = new Point(14, 8);
            lblBaslik.Name = "lblBaslik";
            lblBaslik.Size = new Size(118, 25);
            lblBaslik.TabIndex = 0;
            lblBaslik.Text = "Yazdır / PDF";
            // 
            // lblAlt
            // 
            lblAlt.AutoEllipsis = true;
            lblAlt.Font = new Font("Segoe UI", 8.75F);
            lblAlt.ForeColor = Color.FromArgb(108, 117, 125);
            lblAlt.Location = new Point(17, 38);
            lblAlt.Name = "lblAlt";
            lblAlt.Size = new Size(290, 18);
            lblAlt.TabIndex = 1;
            // 
            // cmbYon
            // 
            cmbYon.BackColor = Color.Transparent;
            cmbYon.BorderColor = Color.FromArgb(206, 212, 218);
            cmbYon.BorderRadius = 6;
            cmbYon.DrawMode = DrawMode.OwnerDrawFixed;
            cmbYon.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbYon.FocusedColor = Color.FromArgb(41, 128, 185);
            cmbYon.FocusedState.BorderColor = Color.FromArgb(41, 128, 185);
            cmbYon.Font = new Font("Segoe UI", 9F);
            cmbYon.ForeColor = Color.FromArgb(33, 37, 41);
            cmbYon.ItemHeight = 24;
            cmbYon.Location = new Point(320, 17);
            cmbYon.Name = "cmbYon";
            cmbYon.Size = new Size(130, 30);
            cmbYon.TabIndex = 2;
            cmbYon.SelectedIndexChanged += cmbYon_SelectedIndexChanged;
            // 
            // btnOnceki
            // 
            btnOnceki.BorderColor = Color.FromArgb(206, 212, 218);
            btnOnceki.BorderRadius = 6;
            btnOnceki.BorderThickness = 1;
            btnOnceki.Cursor = Cursors.Hand;
            btnOnceki.DisabledState.BorderColor = Color.FromArgb(233, 236, 239);
            btnOnceki.DisabledState.FillColor = Color.FromArgb(248, 249, 250);
            btnOnceki.DisabledState.ForeColor = Color.FromArgb(173, 181, 189);
            btnOnceki.FillColor = Color.White;
            btnOnceki.Font = new Font("Segoe UI Semibold", 11F);
            btnOnceki.ForeColor = Color.FromArgb(31, 97, 141);
            btnOnceki.HoverState.BorderColor = Color.FromArgb(31, 97, 141);
            btnOnceki.HoverState.FillColor = Color.FromArgb(241, 245, 249);
            btnOnceki.Location = new Point(464, 17);
            btnOnceki.Name = "btnOnceki";
            btnOnceki.Size = new Size(34, 30);
            btnOnceki.TabIndex = 3;
            btnOnceki.Text = "‹";
            btnOnceki.Click += btnOnceki_Click;
            // 
            // lblSayfa
            // 
            lblSayfa.Font = new Font("Segoe UI Semibold", 9F);
            lblSayfa.ForeColor = Color.FromArgb(33, 37, 41);
            lblSayfa.Location = new Point(500, 17);
            lblSayfa.Name = "lblSayfa";
            lblSayfa.Size = new Size(104, 30);
            lblSayfa.TabIndex = 4;
            lblSayfa.Text = "Sayfa 1 / 1";
            lblSayfa.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // btnSonraki
            // 
            btnSonraki.BorderColor = Color.FromArgb(206, 212, 218);
            btnSonraki.BorderRadius = 6;
            btnSonraki.BorderThickness = 1;
            btnSonraki.Cursor = Cursors.Hand;
            btnSonraki.DisabledState.BorderColor = Color.FromArgb(233, 236, 239);
            btnSonraki.DisabledState.FillColor = Color.FromArgb(248, 249, 250);
            btnSonraki.DisabledState.ForeColor = Color.FromArgb(173, 181, 189);
            btnSonraki.FillColor = Color.White;
            btnSonraki.Font = new Font("Segoe UI Semibold", 11F);
            btnSonraki.ForeColor = Color.FromArgb(31, 97, 141);
            btnSonraki.HoverState.BorderColor = Color.FromArgb(31, 97, 141);
            btnSonraki.HoverState.FillColor = Color.FromArgb(241, 245, 249);
            btnSonraki.Location = new Point(606, 17);
            btnSonraki.Name = "btnSonraki";
            btnSonraki.Size = new Size(34, 30);
            btnSonraki.TabIndex = 5;
            btnSonraki.Text = "›";
            btnSonraki.Click += btnSonraki_Click;
            // 
            // cmbYakinlik
            // 
            cmbYakinlik.BackColor = Color.Transparent;
            cmbYakinlik.BorderColor = Color.FromArgb(206, 212, 218);
            cmbYakinlik.BorderRadius = 6;
            cmbYakinlik.DrawMode = DrawMode.OwnerDrawFixed;
            cmbYakinlik.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbYakinlik.FocusedColor = Color.FromArgb(41, 128, 185);
            cmbYakinlik.FocusedState.BorderColor = Color.FromArgb(41, 128, 185);
            cmbYakinlik.Font = new Font("Segoe UI", 9F);
            cmbYakinlik.ForeColor = Color.FromArgb(33, 37, 41);
            cmbYakinlik.ItemHeight = 24;
            cmbYakinlik.Location = new Point(654, 17);
            cmbYakinlik.Name = "cmbYakinlik";
            cmbYakinlik.Size = new Size(150, 30);
            cmbYakinlik.TabIndex = 6;
            cmbYakinlik.SelectedIndexChanged += cmbYakinlik_SelectedIndexChanged;
            // 
            // btnPdf
            // 
            btnPdf.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnPdf.BorderColor = Color.FromArgb(206, 212, 218);
            btnPdf.BorderRadius = 6;
            btnPdf.BorderThickness = 1;
            btnPdf.Cursor = Cursors.Hand;
            btnPdf.FillColor = Color.White;
            btnPdf.Font = new Font("Segoe UI Semibold", 9.75F);
            btnPdf.ForeColor = Color.FromArgb(192, 57, 43);
            btnPdf.HoverState.BorderColor = Color.FromArgb(192, 57, 43);
            btnPdf.HoverState.FillColor = Color.FromArgb(241, 245, 249);
            btnPdf.Location = new Point(818, 15);
            btnPdf.Name = "btnPdf";
            btnPdf.Size = new Size(126, 34);
            btnPdf.TabIndex = 7;
            btnPdf.Text = "PDF Kaydet";
            btnPdf.Click += btnPdf_Click;
            // 
            // btnYazdir
            // 
            btnYazdir.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnYazdir.BorderRadius = 6;
            btnYazdir.Cursor = Cursors.Hand;
            btnYazdir.FillColor = Color.FromArgb(41, 128, 185);
            btnYazdir.Font = new Font("Segoe UI Semibold", 9.75F);
            btnYazdir.ForeColor = Color.White;
            btnYazdir.HoverState.FillColor = Color.FromArgb(31, 97, 141);
            btnYazdir.Location = new Point(954, 15);
            btnYazdir.Name = "btnYazdir";
            btnYazdir.Size = new Size(130, 34);
            btnYazdir.TabIndex = 8;
            btnYazdir.Text = "Yazdır…";
            btnYazdir.Click += btnYazdir_Click;
            // 
            // pnlCizgi
            // 
            pnlCizgi.BackColor = Color.FromArgb(222, 226, 230);
            pnlCizgi.Dock = DockStyle.Bottom;
            pnlCizgi.Location = new Point(0, 65);
            pnlCizgi.Name = "pnlCizgi";
            pnlCizgi.Size = new Size(1100, 1);
            pnlCizgi.TabIndex = 9;
            // 
            // pnlSayfa
            // 
            pnlSayfa.AutoScroll = true;
            pnlSayfa.AutoScrollMargin = new Size(0, 20);
            pnlSayfa.BackColor = Color.FromArgb(233, 236, 239);
            pnlSayfa.Controls.Add(sayfaGorunumu);
            pnlSayfa.Dock = DockStyle.Fill;
            pnlSayfa.Location = new Point(0, 66);
            pnlSayfa.Name = "pnlSayfa";
            pnlSayfa.Size = new Size(1100, 694);
            pnlSayfa.TabIndex = 1;
            // 
            // sayfaGorunumu
            // 
            sayfaGorunumu.BackColor = Color.White;
            sayfaGorunumu.Location = new Point(300, 20);
            sayfaGorunumu.Name = "sayfaGorunumu";
            sayfaGorunumu.Size = new Size(460, 650);
            sayfaGorunumu.TabIndex = 0;
            // 
            // BaskiOnizlemeForm
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.White;
            ClientSize = new Size(1100, 760);
            Controls.Add(pnlSayfa);
            Controls.Add(pnlUst);
            MinimizeBox = false;
            MinimumSize = new Size(900, 500);
            Name = "BaskiOnizlemeForm";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Yazdır / PDF";
            pnlUst.ResumeLayout(false);
            pnlUst.PerformLayout();
            pnlSayfa.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
