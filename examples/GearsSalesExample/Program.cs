using System;
using GearsLibrary;
using GearsSales;

// Submits a sales order as the ERP's page does: GearsSalesExample CONNECTION DOCNUMBER USERID
class Program
{
    static void Main(string[] args)
    {
        // Expects CONNECTION, DOCNUMBER and USERID in that order; Factor 1 satisfies the check
        // that it be 1 or -1.
        var gp = new Gears.GearsParameter { _Connection = args[0], _DocNo = args[1], _UserId = args[2], _TransType = "SLSORD", _Factor = 1 };
        string msg = GSales.SalesOrder_Submit(gp);
        // An empty message means success.
        Console.WriteLine(msg == "" ? "Sales order " + gp._DocNo + " submitted." : msg);
    }
}
