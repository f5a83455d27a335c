/*
 * Plain holder for a demo request's name, email and phone.
 */
namespace DALRETRO.Info;

public class DemoData
{
   public string Name {get;set;}
   public string Email {get;set;}
   public string Phone {get;set;}
}
