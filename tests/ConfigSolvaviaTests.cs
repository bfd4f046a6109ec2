/*
 * Checks the configuration plug-in: each test builds one initialised with "de", reads its single
 * IP address field through OnSelectNode and saves and loads its project data. The child tests drop
 * objects of given item types onto the grid, then check which become children, how they move,
 * which links they add and when they can be deleted.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using de.oblavio_ha.config_framework;
using de.oblavio_ha.config_net.data;
using hs_config_solvavia;
using Xunit;

namespace Solvavia.Tests
{
    public class ConfigSolvaviaTests
    {
        private readonly ConfigSolvavia plugin = new ConfigSolvavia();

        public ConfigSolvaviaTests()
        {
            plugin.Init("de", null, new CPluginImageManager());
        }

        private CGridFieldStandard IPAddressField()
        {
            CGridFields fields = new CGridFields();
            plugin.OnSelectNode(fields);
            // Single throws unless the node shows exactly one field.
            return fields.Fields.Single();
        }

        private CPluginListItem[] DropChildren(params int[] itemTypes)
        {
            foreach (int itemType in itemTypes)
            {
                // Each object is named "Objekt " plus its type, so Name can tell the children
                // apart.
                plugin.DropOverGrid(new CHsBase(itemType, "Objekt " + itemType), 0);
            }
            return plugin.GetChilds().Items.ToArray();
        }

        // ein Kindelement zeigt den Namen seines Objekts in seinem Feld
        private string Name(CPluginListItem child)
        {
            CGridFields fields = new CGridFields();
            plugin.OnSelectChild(child, fields);
            return fields.Fields.Single().Value;
        }

        [Fact]
        public void TheFieldShowsTheTranslatedCaptionAndReadsAndSetsTheIPAddress()
        {
            CGridFieldStandard field = IPAddressField();
            Assert.Equal("1-27.ipaddress", field.Caption);
            Assert.Equal(plugin.IPAddress, field.Value);

            // Setting the field's value writes through to the plug-in's IPAddress.
            field.Value = "127.0.0.1";
            Assert.Equal("127.0.0.1", plugin.IPAddress);
        }

        [Fact]
        public void SavedDataIsTheProjectElementAndLoadsBack()
        {
            IPAddressField().Value = "127.0.0.2";
            byte[] data;
            plugin.SaveToArray(out data);
            // Only the end is checked, so whatever comes before the project element in the saved
            // text is not compared.
            Assert.EndsWith("<project ipAddress=\"127.0.0.2\" />", Encoding.UTF8.GetString(data));

            ConfigSolvavia loaded = new ConfigSolvavia();
            loaded.Init("de", null, new CPluginImageManager());
            loaded.LoadFromArray(data);
            Assert.Equal("127.0.0.2", loaded.IPAddress);
        }

        [Fact]
        public void MissingOrUnreadableDataKeepsTheAddressAndUnreadableIsLogged()
        {
            string before = plugin.IPAddress;
            TextWriter error = System.Console.Error;
            StringWriter log = new StringWriter();
            // Console.Error is redirected to catch the log and restored in finally, even when an
            // assertion inside fails.
            System.Console.SetError(log);
            try
            {
                plugin.LoadFromArray(null);
                // Null data logs nothing; the text that is no XML must log a line containing
                // "LoadFromArray: ".
                Assert.Equal("", log.ToString());
                plugin.LoadFromArray(Encoding.UTF8.GetBytes("no xml"));
            }
            finally
            {
                System.Console.SetError(error);
            }
            Assert.Contains("LoadFromArray: ", log.ToString());
            Assert.Equal(before, plugin.IPAddress);
        }

        [Fact]
        public void OnlyItemsOfType11001Or11002DroppedOnTheGridBecomeChildren()
        {
            CHsBase item = new CHsBase(11001, "Objekt");
            Assert.True(plugin.CanDrop(DragDropDestination.GRID, item, 0));
            // Dropping onto the list is refused, and DropOverList gives null.
            Assert.False(plugin.CanDrop(DragDropDestination.LIST, item, 0));
            Assert.Null(plugin.DropOverList(item));

            // Type 5 is skipped; the other two become children in drop order.
            CPluginListItem[] children = DropChildren(11001, 5, 11002);
            Assert.Equal(new[] { "Objekt 11001", "Objekt 11002" }, children.Select(Name));
            Assert.False(plugin.GetChilds().Sort);
        }

        [Fact]
        public void ChildrenMoveUpAndDownAndStopAtTheEnds()
        {
            CPluginListItem[] children = DropChildren(11001, 11002, 11001);
            // Moving the first up and the last down changes nothing.
            plugin.MoveChildUp(children[0]);
            plugin.MoveChildDown(children[2]);
            Assert.Equal(children.Select(c => c.Tag), plugin.GetChilds().Items.Select(c => c.Tag));

            // From order 0, 1, 2 the first down gives 1, 0, 2, then the moved object's neighbour 2
            // up gives 1, 2, 0.
            plugin.MoveChildDown(children[0]);
            plugin.MoveChildUp(children[2]);
            Assert.Equal(new[] { children[1], children[2], children[0] }.Select(c => c.Tag), plugin.GetChilds().Items.Select(c => c.Tag));
        }

        [Fact]
        public void DeletingFollowsTheCountAndLinksHoldConfigChangedAndTheChildren()
        {
            Assert.False(plugin.CanDeleteChilds());
            CPluginListItem[] children = DropChildren(11001);
            Assert.True(plugin.CanDeleteChilds());
            // Deleting needs one child, moving needs at least two.
            Assert.False(plugin.CanMoveChilds());
            DropChildren(11002);
            Assert.True(plugin.CanMoveChilds());

            List<CPluginLink> links = new List<CPluginLink>();
            plugin.GetLinks(ref links);
            // ConfigChanged comes first, then one link per child: 1 + 2 = 3.
            Assert.Equal(3, links.Count);
            Assert.Same(plugin.ConfigChanged, links[0]);

            Assert.False(plugin.DeleteChild(null));
            // Null, an item that is not a child, and the same child deleted a second time all give
            // false.
            Assert.False(plugin.DeleteChild(new CPluginListItem(0, null)));
            Assert.True(plugin.DeleteChild(children[0]));
            Assert.False(plugin.DeleteChild(children[0]));
            Assert.Equal(new[] { "Objekt 11002" }, plugin.GetChilds().Items.Select(Name));
        }
    }
}
