namespace DnDotNet.WFControlModel
{
    /// <summary>
    /// Represents the parent control of a child, the position of the child in the parent's container and what kind of way the parent was
    /// created.
    /// </summary>
    internal class Parent
    {
        internal string ParentName;
        internal int Order;
        internal RelationDefinedBy Relation;
        /// <summary>
        /// Order is the child's position among its siblings in the parent's container.
        /// </summary>
        internal Parent(string parentname, int order, RelationDefinedBy relation)
        {
            this.ParentName = parentname;
            this.Order = order;
            this.Relation = relation;
        }
    }

    /// <summary>
    /// This dictionary allows to store and keep the parent that was defined the most directly.
    /// </summary>
    internal class ChildParentMapper : System.Collections.Generic.Dictionary<string, Parent>
    {
        internal void Add(string childname, string parentname, int order, RelationDefinedBy relation)
        {
            // A child named again is not an error; it is merged by the relation rules below
            // instead of throwing like Dictionary.Add.
            if (!base.ContainsKey(childname))
                base.Add(childname, new Parent(parentname, order, relation));
            else
            {
                Parent chl = base[childname];
                // A later Unknown never replaces a known relation, and a later ConstructorPattern
                // never replaces an AddMethod one. Any other repeat keeps the first entry, so its
                // order and parent stay.
                if (chl.Relation == RelationDefinedBy.Unknown && relation != RelationDefinedBy.Unknown)
                    // on prend l'autre controle, il est plus riche en info.
                    base[childname] = new Parent(parentname, order, relation);
                else if (chl.Relation == RelationDefinedBy.ConstructorPattern && relation == RelationDefinedBy.AddMethod)
                    // dans le cas des FormPair, la règle suivante s'applique : 
                    // si le controle possède une affectation à constructeur puis plus tard dans le code un ajout par méthode Add
                    // alors on retient la mention de l'ajout qui peut provoquer un changement de Dock qui est information intéressante.
                    base[childname] = new Parent(parentname, order, relation);
            }
        }
    }

    internal class UsageResourceData
    {
        public object Data { get; internal set; }
        public bool Used { get; internal set; }
        public UsageResourceData(object data)
        {
            // Every resource starts unused until something marks it.
            Used = false;
            Data = data;
        }
    }
}
