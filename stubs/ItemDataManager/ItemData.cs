// Replacement for the ItemDataManager library, written from the plug-in's calls: an ItemData
// subclass is one kind of data on one game item. Save writes its [SerializeField] fields into the
// item's m_customData under the subclass's name, so the data is saved and copied with the item;
// item.Data().Get<T>() reads it back from there.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace ItemDataManager
{
    /// <summary>A field value that writes itself to a package and reads itself back in the same order.</summary>
    public interface ISerializableParameter
    {
        void Serialize(ref ZPackage pkg);
        void Deserialize(ref ZPackage pkg);
    }

    /// <summary>
    /// Data of one kind on one item. Its [SerializeField] fields are what Save keeps: strings and
    /// ISerializableParameter values (null included).
    /// </summary>
    public abstract class ItemData
    {
        /// <summary>The item this data is kept on.</summary>
        public ItemDrop.ItemData Item { get; internal set; }

        private FieldInfo[] Fields() => GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .Where(f => f.IsDefined(typeof(SerializeField))).ToArray();

        public void Save()
        {
            var pkg = new ZPackage();
            foreach (var field in Fields())
                switch (field.GetValue(this))
                {
                    case ISerializableParameter value:
                        pkg.Write(true);
                        value.Serialize(ref pkg);
                        break;
                    case null when typeof(ISerializableParameter).IsAssignableFrom(field.FieldType):
                        pkg.Write(false);
                        break;
                    case var value when field.FieldType == typeof(string):
                        pkg.Write((string)value ?? "");
                        break;
                    default:
                        throw new NotSupportedException($"{GetType().Name}.{field.Name}: {field.FieldType.Name} is not kept");
                }
            Item.m_customData[GetType().FullName] = pkg.GetBase64();
        }

        internal void Load(string saved)
        {
            var pkg = new ZPackage(saved);
            foreach (var field in Fields())
                if (field.FieldType == typeof(string)) field.SetValue(this, pkg.ReadString());
                else if (!pkg.ReadBool()) field.SetValue(this, null);
                else
                {
                    var value = (ISerializableParameter)Activator.CreateInstance(field.FieldType, true);
                    value.Deserialize(ref pkg);
                    field.SetValue(this, value);
                }
        }
    }

    /// <summary>The data kept on one item.</summary>
    public sealed class ItemInfo
    {
        private readonly ItemDrop.ItemData m_item;

        internal ItemInfo(ItemDrop.ItemData item) => m_item = item;

        /// <summary>The item's data of this kind, read afresh from its custom data; null when it has none.</summary>
        public T Get<T>() where T : ItemData, new()
        {
            if (!m_item.m_customData.TryGetValue(typeof(T).FullName, out var saved)) return null;
            var data = new T { Item = m_item };
            data.Load(saved);
            return data;
        }

        /// <summary>The item's data of this kind; when it has none, new data, saved at once.</summary>
        public T Add<T>() where T : ItemData, new()
        {
            var data = Get<T>();
            if (data != null) return data;
            data = new T { Item = m_item };
            data.Save();
            return data;
        }
    }

    public static class ItemDataExtensions
    {
        public static ItemInfo Data(this ItemDrop.ItemData item) => new(item);
    }
}
