/*
 * Holds a customer's name, phone number and address, set once in the constructor and only
 * privately settable afterward.
 */
namespace AtfxTools.WriterInput;

public class CustomerDetails
{
    public CustomerDetails(string name, string phoneNumber, string address)
    {
        Name = name;
        PhoneNumber = phoneNumber;
        Address = address;
    }
    public string Name { get; private set; }
    public string PhoneNumber { get; private set; }
    public string Address { get; private set; }
}
