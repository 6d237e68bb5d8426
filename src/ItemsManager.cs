using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// Items manager.
/// </summary>
public class ItemsManager : BaseManager<ItemsManager>
{
    /// <summary>
    /// The assets folder.
    /// </summary>
    public const string AssetsFolder = "Assets/Resources/Models/Items";

    /// <summary>
    /// Event (id, continue_action) - Item added
    /// </summary>
    public static event Action<string, Action> ItemAdded;

    /// <summary>
    /// Event (id, continue_action) - Item removed
    /// </summary>
    public static event Action<string, Action> ItemRemoved;

    /// <summary>
    /// The storage.
    /// </summary>
	ModelsStorage<Item> _storage;

    /// <summary> 
    /// Initializes this instance.
    /// </summary>
	protected override void Initialize ()
	{
		base.Initialize ();

        _storage = new ModelsStorage<Item>(new FilePrefsStorage());
		_storage.LoadModels ();
	}

    /// <summary>
    /// Gets the model with specified name.
    /// </summary>
    /// <returns>The model.</returns>
    /// <param name="name">Model's name.</param>
    public Item GetModel(string name)
    {
        return _storage.GetModel(name);
    }

    /// <summary>
    /// Gets all models.
    /// </summary>
    /// <returns>The models.</returns>
    /// <param name="existed">If set to <c>true</c> return only models which are in player's inventory.</param>
    public IEnumerable<Item> GetModels(bool existed = true)
    {
        // With existed, only models whose ID holds a stored flag are returned.
        return existed ? _storage.QueryModels(m => _storage.HasModel(m.ID)) : _storage.QueryModels();
    }

    /// <summary>
    /// Adds the item to the player's inventory and calls event ItemAdded.
    /// </summary>
    /// <param name="id">Item's ID.</param>
    /// <param name="continueAction">Action called after ItemAdded event.</param>
    /// <param name="silent">If item is silent the event ItemAdded is not called</param>
    public void AddItem(string id, Action continueAction, bool silent = false)
    {
        Debug.Log("ItemsManager - Add item: " + id);
        // A duplicate add raises no event but still runs continueAction, so the caller's flow goes
        // on.
        if(_storage.HasModel(id) == false)
        {
            _storage.SetModel(id, true);

            // When silent or with no subscriber, continueAction runs here. Otherwise the ItemAdded
            // handler must call it.
            if(ItemAdded != null && silent == false)
                ItemAdded(id, continueAction);
            else
                continueAction();
        }
        else
        {
            Debug.LogErrorFormat("Trying to add item '{0}' which is already exists!", id);
            continueAction();
        }    
    }

    /// <summary>
    /// Removes the item from player's inventory and calls ItemRemoved event.
    /// </summary>
    /// <param name="id">Item's ID.</param>
    /// <param name="continueAction">Action.</param>
    public void RemoveItem(string id, Action continueAction)
    {
        Debug.Log("ItemsManager - Remove item: " + id);
        // The flag is cleared whether or not the item was held.
        _storage.SetModel(id, false);

        // continueAction runs only through an ItemRemoved handler; with no subscriber it is not
        // called.
        if (ItemRemoved != null)
            ItemRemoved(id, continueAction);
    }
}
