// Stand-in for the phone: a text screen that reads the user's commands from standard input, one a line.
using System;
using CaltaNia.Phone;

var phone = new Phone(Environment.GetEnvironmentVariable("CALTANIA_API"));
Console.WriteLine(phone.Start());
string line;
while (!phone.Screen.Closed && (line = Console.ReadLine()) != null)
{
    if (line.Trim() == "quit")
        break;
    Console.WriteLine("> " + line);
    Console.WriteLine(phone.Run(line));
}
