namespace ForceWrapper
{
    public class ForceLead : ForceObject
    {
        public ForceLead()
        {
        }

        public ForceLead(ForceLead lead)
        {
            FirstName = lead.FirstName;
            LastName = lead.LastName;
            Salutation = lead.Salutation;
            Company = lead.Company;
            Title = lead.Title;
            Description = lead.Description;
            Email = lead.Email;
            Phone = lead.Phone;
            Fax = lead.Fax;
            MobilePhone = lead.MobilePhone;
            Website = lead.Website;
            AnnualRevenue = lead.AnnualRevenue;
            NumberOfEmployees = lead.NumberOfEmployees;

            City = lead.City;
            Country = lead.Country;
            PostalCode = lead.PostalCode;
            State = lead.State;
            Street = lead.Street;
        }

        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Salutation { get; set; }
        public string Company { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string Fax { get; set; }
        public string MobilePhone { get; set; }
        public string Website { get; set; }
        public decimal? AnnualRevenue { get; set; }
        public int? NumberOfEmployees { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public string PostalCode { get; set; }
        public string State { get; set; }
        public string Street { get; set; }

        public override ForceObject CloneWithoutID()
        {
            return new ForceLead(this);
        }
    }
}
