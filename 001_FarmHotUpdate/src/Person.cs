/*
 * Holds a name, empty by default, and an age that starts at 18.
 */
namespace FarmHotUpdate
{
    public class Person
    {
        public string name = "";
        public int age = 18; 
    }

}
