using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using ELRARIO;
using ELRARIO.Attributes.Data;
using ELRARIO.Attributes.SOA;

namespace ELRARIOExample
{
    [ELRARIOData]
    public class Item
    {
        [ELRARIOProperty]
        public int Number;

        [ELRARIOProperty]
        public string Text { get; set; }
    }

    public delegate void ItemHandler(Item item);

    [ELRARIOProvider(ELRARIOServiceName = "Items", ELRARIOUrl = "tcp://127.0.0.1:9000")]
    public class ItemProvider
    {
        [ELRARIOEvent(ELRARIOTopicName = "Example")]
        public event ItemHandler Publish;

        public void Send(Item item)
        {
            Publish(item);
        }
    }

    [ELRARIOConsumer(ELRARIOServiceName = "Items", ELRARIOUrl = "tcp://127.0.0.1:9000")]
    public class ItemConsumer
    {
        [ELRARIOEvent(ELRARIOTopicName = "Example")]
        public event ItemHandler Received;

        public ItemConsumer(ItemHandler handler)
        {
            Received += handler;
        }
    }

    /// <summary>
    /// A service provider publishes the items given on the command line; a consumer of the same
    /// service prints what it receives.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            ELRARIOManager manager = ELRARIOManager.Manager;
            manager.FeedAdapterPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "libQuaneRiaFeedAdapters.so");

            int expected = args.Length;
            CountdownEvent received = new CountdownEvent(Math.Max(expected, 1));
            ItemConsumer consumer = new ItemConsumer(item =>
            {
                Console.WriteLine("consumer received #" + item.Number + ": " + item.Text);
                received.Signal();
            });
            ItemProvider provider = new ItemProvider();
            manager.RegisterServiceConsumer(consumer);
            manager.RegisterServiceProvider(provider);
            Thread.Sleep(500);

            for (int i = 0; i < args.Length; i++)
            {
                Console.WriteLine("provider publishes #" + (i + 1) + ": " + args[i]);
                provider.Send(new Item { Number = i + 1, Text = args[i] });
            }
            bool all = expected == 0 || received.Wait(10000);

            manager.UnregisterServiceConsumer(consumer);
            manager.UnregisterServiceProvider(provider);
            Console.WriteLine(all ? "All items received." : "Not every item arrived.");
            return all ? 0 : 1;
        }
    }
}
