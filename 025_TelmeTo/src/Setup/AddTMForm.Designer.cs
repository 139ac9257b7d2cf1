namespace TelmeTo.Setup
{
    partial class AddTMForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddTMForm));
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            // 
            // AddTMForm
            // 
            resources.ApplyResources(this, "$this");
            this.Name = "AddTMForm";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
