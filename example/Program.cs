Console.WriteLine("exemplo");
