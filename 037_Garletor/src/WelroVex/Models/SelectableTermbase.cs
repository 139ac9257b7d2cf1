namespace WelroVex.Models
{
    /// <summary>A row of the termbase grid: a termbase and whether it is used.</summary>
    public class SelectableTermbase : Termbase
    {
        public SelectableTermbase(Termbase termbase)
        {
            ID = termbase.ID;
            Name = termbase.Name;
            Description = termbase.Description;
        }

        public bool Selected { get; set; }
    }
}
