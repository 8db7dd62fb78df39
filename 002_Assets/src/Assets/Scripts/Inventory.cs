/*
 * Tracks which scenario items the player holds as an ordered list of ids and resolves each id to
 * its ItemModel in the scenario on demand; ids missing from the scenario still count in Count but
 * are dropped from Items.
 */
using System.Collections.Generic;
using System.Linq;
using Obrerix.Model;

public class Inventory
{
    private readonly List<string> items = new List<string>();

    private readonly ScenarioModel scenario;

    public Inventory(ScenarioModel scenario)
    {
        this.scenario = scenario;
    }

    public int Count { get { return items.Count; } }

    public IEnumerable<ItemModel> Items
    {
        get { return items.Select(GetItem).Where(item => item != null); }
    }

    public void AddItem(string id, string description = null)
    {
        // Duplicates are ignored, including any description passed with them.
        if (items.Contains(id)) {
            // This item was already added before.
            return;
        }

        items.Add(id);

        if (!string.IsNullOrEmpty(description)) {
            var item = GetItem(id);

            if (item != null) {
                // Writes the description onto the scenario's own ItemModel, which Items then
                // returns.
                item.Description = description;
            }
        }
    }

    public ItemModel GetItem(string id)
    {
        return scenario.Items.FirstOrDefault(item => item.Id == id);
    }

    public bool HasItem(string itemId)
    {
        return items.Contains(itemId);
    }

    public void RemoveItem(string id)
    {
        items.Remove(id);
    }
}
