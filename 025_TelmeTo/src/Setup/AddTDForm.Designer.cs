namespace TelmeTo.Setup
{
    partial class AddTDForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddTDForm));
            this.SuspendLayout();
            // 
            // AddTDForm
            // 
            resources.ApplyResources(this, "$this");
            this.Name = "AddTDForm";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
