namespace General
{
    public static class type
    {
        /// <summary>The fValue of an ITEM that carries its number in ID.</summary>
        public const double INVALID_VALUE = double.MinValue;

        /// <summary>One entry of a list in Const: shown as Name (two languages), sent as Aux.</summary>
        public class ITEM
        {
            public int ID;
            public string Name;
            public string Aux;
            public double fValue = INVALID_VALUE;

            public ITEM(int nID, string sName, string sAux = null)
            {
                ID = nID;
                Name = sName;
                Aux = sAux;
            }
        }
    }
}
