namespace ForceWrapper
{
    public class ForceAccount : ForceObject
    {
        public ForceAccount()
        {
        }

        public ForceAccount(ForceAccount account)
        {
            Name = account.Name;
            Phone = account.Phone;
            Website = account.Website;
            Fax = account.Fax;

            BillingCity = account.BillingCity;
            BillingCountry = account.BillingCountry;
            BillingPostalCode = account.BillingPostalCode;
            BillingState = account.BillingState;
            BillingStreet = account.BillingStreet;

            ShippingStreet = account.ShippingStreet;
            ShippingCity = account.ShippingCity;
            ShippingState = account.ShippingState;
            ShippingPostalCode = account.ShippingPostalCode;
            ShippingCountry = account.ShippingCountry;
        }

        public string Name { get; set; }
        public string Phone { get; set; }
        public string Website { get; set; }
        public string Fax { get; set; }
        public string BillingCity { get; set; }
        public string BillingCountry { get; set; }
        public string BillingPostalCode { get; set; }
        public string BillingState { get; set; }
        public string BillingStreet { get; set; }
        public string ShippingStreet { get; set; }
        public string ShippingCity { get; set; }
        public string ShippingState { get; set; }
        public string ShippingPostalCode { get; set; }
        public string ShippingCountry { get; set; }

        public override ForceObject CloneWithoutID()
        {
            return new ForceAccount(this);
        }
    }
}
