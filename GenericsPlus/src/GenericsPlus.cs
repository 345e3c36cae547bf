/*
 * Provides reflection-driven XML loading, a compact binary format and dictionary helpers.
 * EasySerializable and EasySerializableDict match XML elements and attributes to public fields by
 * name, recursing through nested objects and RList collections, and they only read. IOExtensions
 * writes each value or collection behind a presence flag, then a length and the elements, so every
 * Read must consume bytes in exactly the order the matching Write produced them. SDictionary
 * stores its pairs through those helpers or as item/key/value XML, and RDictionary adds a lenient
 * indexer plus snapshot-based removal and cloning.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Linq;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;

namespace GenericsPlus {

public static class ArrayExtensions
{
	/// <summary>
	/// Scans in enumeration order and returns the first element the predicate accepts, or
	/// default(T) when none does; a match equal to the default, such as 0 for ints, cannot be told
	/// apart from no match.
	/// </summary>
	public static T Find<T>(this IEnumerable<T> array, Predicate<T> predicate)
	{
		foreach (T actual in array)
		{
			if (predicate(actual))
			{
				return actual;
			}
		}
		return default(T);
	}
}

// modding related classes
[AttributeUsage( AttributeTargets.Method | AttributeTargets.Property)] public class AliasAttribute : System.Attribute
{
	string original_method_name;
	string new_method_name;
	/// <summary>
	/// The one-argument form leaves original_method_name null.
	/// </summary>
	public AliasAttribute(string new_method_name) : this(new_method_name, null) { }
	public AliasAttribute(string new_method_name, string original_method_name) {
		this.original_method_name = original_method_name;
		this.new_method_name      = new_method_name;
	}
}
/// <summary>
/// Marker attribute with no data of its own.
/// </summary>
[AttributeUsage( AttributeTargets.Method | AttributeTargets.Property)] public class OverwriteAttribute : System.Attribute { }
[AttributeUsage( AttributeTargets.Method | AttributeTargets.Property)] public class Require : System.Attribute
{
	string file_name;
	/// <summary>
	/// Stores only the file name given here.
	/// </summary>
	public Require(string file_name) {
		this.file_name = file_name;
	}
}
[AttributeUsage( AttributeTargets.Method | AttributeTargets.Property)] public class InverseRequire : System.Attribute
{
	string file_name;
	public InverseRequire(string file_name) {
		this.file_name = file_name;
	}
}


/// <summary>
/// Each child element of the wrapper is matched to a public field of the same name on the runtime
/// type, and an unknown name throws. GetSchema and WriteXml throw NotSupportedException, so
/// instances can be deserialized but not serialized.
/// </summary>
public class EasySerializable: IXmlSerializable
{
	public XmlSchema GetSchema() { throw new System.NotSupportedException(); }
	
	public void ReadXml(XmlReader reader)
	{
		// Steps past the wrapper start element; the wrapper element's own emptiness is recorded
		// before this move.
		bool wasEmpty = reader.IsEmptyElement;
		reader.Read();
		if (wasEmpty)
			return;
		while (reader.NodeType != XmlNodeType.EndElement)
		{
			string field_name = reader.Name;
			// GetType returns the runtime type even through base, so fields declared in subclasses
			// are found.
			FieldInfo field_info = base.GetType().GetField(field_name);
			if (field_info == null) throw new System.Exception(reader.Name + " field not found");
			field_info.SetValue(this, read(reader, field_info.Name, field_info.FieldType));
		}
		reader.ReadEndElement();
	}
	
	/// <summary>
	/// Reads one value of FieldType from the current node and leaves the reader past it. Strings
	/// and ints come from attribute, text or CDATA content when the reader is on such a node, and
	/// otherwise from the whole element. Every other type is built with its public parameterless
	/// constructor and filled from attributes and child nodes.
	/// </summary>
	object read(XmlReader reader, string field_name, System.Type FieldType)
	{
		if (FieldType == typeof(string)) {
			if (reader.NodeType == XmlNodeType.Attribute || reader.NodeType == XmlNodeType.Text || reader.NodeType == XmlNodeType.CDATA) {
				return reader.ReadContentAsString();
			} else {
				return reader.ReadElementContentAsString();
			}
		}
		if (FieldType == typeof(int)) {
			if (reader.NodeType == XmlNodeType.Attribute || reader.NodeType == XmlNodeType.Text || reader.NodeType == XmlNodeType.CDATA) {
				return reader.ReadContentAsInt();
			}
			return reader.ReadElementContentAsInt();
		}
		object result = FieldType.GetConstructor(new Type[]{}).Invoke(new object[]{});
		// An RList field is a run of sibling elements that all carry the field's name, and each
		// needs an integer id attribute used as the index for the list's Item indexer. For
		// example, <slot id="2">a</slot><slot id="0">b</slot> stores "a" at index 2 and "b" at
		// index 0. The loop ends at the first sibling with another name.
		if (FieldType.IsGenericType && FieldType.GetGenericTypeDefinition() == typeof(RList<>)) {
			PropertyInfo list_properties = FieldType.GetProperty("Item");
			Type inner_type = FieldType.GetGenericArguments()[0];
			while (reader.Name == field_name) {
				int id = int.Parse(reader.GetAttribute("id"));
				list_properties.SetValue(result, read(reader, "Item", inner_type), new object[]{id});
			}
			return result;
		}
		// Attributes other than id become fields of the same name through readField.
		if (reader.HasAttributes) {
			reader.MoveToFirstAttribute();
			while (reader.NodeType == XmlNodeType.Attribute) {
				if (reader.Name != "id") {
					readField(reader, FieldType, result);
				}
				if (!reader.MoveToNextAttribute()) {
					break;
				}
			}
		}
		// The reader must return to the element before IsEmptyElement is checked, because on an
		// attribute node that property is false.
		reader.MoveToElement();
		// A self-closing element has no end tag, so a single Read moves past it and ReadEndElement
		// must not be called.
		if (reader.IsEmptyElement) {
			reader.Read();
			return result;
		}
		reader.Read();
		// Child elements and text map to fields; readField sends text or CDATA content to a field
		// named value.
		while (reader.NodeType != XmlNodeType.EndElement) {
			readField(reader, FieldType, result);
		}
		reader.ReadEndElement();
		return result;
	}
	
	/// <summary>
	/// Looks up the field on FieldType named after the current node, or value for text and CDATA,
	/// and assigns it the recursively read value; an unknown name throws.
	/// </summary>
	void readField(XmlReader reader, Type FieldType, object o)
	{
		string field_name = reader.Name;
		if (reader.NodeType == XmlNodeType.Text || reader.NodeType == XmlNodeType.CDATA)
			field_name = "value";
		
		FieldInfo field = FieldType.GetField(field_name);
		if (field == null) throw new System.Exception(reader.Name + " field not found");
		field.SetValue(o, read(reader, field_name, field.FieldType));
	}
	
	
	public void WriteXml(XmlWriter writer) { throw new System.NotSupportedException(); }
}

/// <summary>
/// Like EasySerializable, except names that match no public field are not errors. At top level they
/// become entries in values, keyed by element name and read as T. Inside nested objects they go
/// through that object's string-keyed Item indexer.
/// </summary>
public class EasySerializableDict<T>: IXmlSerializable
{
	protected RDictionary<string, T> values = new RDictionary<string, T>();
	
	/// <summary>
	/// Goes through the RDictionary indexer, so reading a missing key yields default(T) instead of
	/// throwing.
	/// </summary>
	public T this[string key] {
		get { return values[key]; }
		set { values[key] = value; }
	}
	
	public XmlSchema GetSchema() { throw new System.NotSupportedException(); }
	
	public void ReadXml(XmlReader reader)
	{
		bool wasEmpty = reader.IsEmptyElement;
		reader.Read();
		if (wasEmpty)
			return;
		while (reader.NodeType != XmlNodeType.EndElement)
		{
			string field_name = reader.Name;
			FieldInfo field_info = base.GetType().GetField(field_name);
			if (field_info == null) {
				this[field_name] = (T)read(reader, field_name, typeof(T));
			} else {
				field_info.SetValue(this, read(reader, field_info.Name, field_info.FieldType));
			}
		}
		reader.ReadEndElement();
	}
	
	object read(XmlReader reader, string field_name, System.Type FieldType)
	{
		if (FieldType == typeof(string)) {
			if (reader.NodeType == XmlNodeType.Attribute || reader.NodeType == XmlNodeType.Text || reader.NodeType == XmlNodeType.CDATA) {
				return reader.ReadContentAsString();
			} else {
				return reader.ReadElementContentAsString();
			}
		}
		// Ints are read with ReadElementContentAsInt, so the reader must be on an element here,
		// not on an attribute or text node.
		if (FieldType == typeof(int)) {
			return reader.ReadElementContentAsInt();
		}
		object result = FieldType.GetConstructor(new Type[]{}).Invoke(new object[]{});
		if (FieldType.IsGenericType && FieldType.GetGenericTypeDefinition() == typeof(RList<>)) {
			PropertyInfo list_properties = FieldType.GetProperty("Item");
			Type inner_type = FieldType.GetGenericArguments()[0];
			while (reader.Name == field_name) {
				int id = int.Parse(reader.GetAttribute("id"));
				list_properties.SetValue(result, read(reader, "Item", inner_type), new object[]{id});
			}
			return result;
		}
		if (reader.HasAttributes) {
			reader.MoveToFirstAttribute();
			while (reader.NodeType == XmlNodeType.Attribute) {
				if (reader.Name != "id") {
					readField(reader, FieldType, result);
				}
				if (!reader.MoveToNextAttribute()) {
					break;
				}
			}
		}
		reader.MoveToElement();
		if (reader.IsEmptyElement) {
			reader.Read();
			return result;
		}
		reader.Read();
		while (reader.NodeType != XmlNodeType.EndElement) {
			if (reader.NodeType == XmlNodeType.Comment) { //This allows me to ignore comments in the xml file loaded
				reader.Read();
				continue;
			}
			readField(reader, FieldType, result);
		}
		reader.ReadEndElement();
		return result;
	}
	
	void readField(XmlReader reader, Type FieldType, object o)
	{
		string field_name = reader.Name;
		if (reader.NodeType == XmlNodeType.Text || reader.NodeType == XmlNodeType.CDATA)
			field_name = "value";
		
		FieldInfo field = FieldType.GetField(field_name);
		if (field == null){
			// The target's runtime type must expose an Item indexer that takes the name as its
			// key, and the value is read as that indexer's type. For example, <str>5</str> inside
			// an object with no str field is stored under key "str" when the indexer's type is
			// int.
			PropertyInfo dict_field = o.GetType().GetProperty("Item");
			dict_field.SetValue(o, read(reader, field_name, dict_field.PropertyType), new object[]{field_name});
		}
		else {
			field.SetValue(o, read(reader, field_name, field.FieldType));
		}
	}
	
	
	public void WriteXml(XmlWriter writer) { throw new System.NotSupportedException(); }
}

public static class IOExtensions
{
	/// <summary>
	/// Writes a true flag followed by the element's own bytes, or a lone false for null, so Read
	/// can tell a missing element from an empty one.
	/// </summary>
	public static void Write<T>(this BinaryWriter bw, T element) where T: IBinarizable
	{
		if (element == null) {
			bw.Write(false);
		} else {
			bw.Write(true);
			element.binary_write(bw);
		}
	}
	
	/// <summary>
	/// Reuses a non-null element and lets binary_read fill it in place; only a null element is
	/// replaced by a new instance from the parameterless constructor. A false flag resets element
	/// to default(T) and drops what was passed in.
	/// </summary>
	public static void Read<T>(this BinaryReader br, ref T element) where T: IBinarizable
	{
		if (br.ReadBoolean()) {
			if (element == null) {
				var constructor = typeof(T).GetConstructor(new Type[]{});
				if (constructor == null) {
					throw new Exception("The element requires a parameterless constructor to be correctly debinarized");
				}
				element = (T)constructor.Invoke(null);
			}
			element.binary_read(br);
		} else {
			element = default(T);
		}
	}
	
	/// <summary>
	/// For a struct T the default value is never null, so binary_read runs on default(T) without
	/// any constructor lookup.
	/// </summary>
	public static T Read<T>(this BinaryReader br) where T: IBinarizable
	{
		T element = default(T);
		br.Read(ref element);
		return element;
	}
	
	/// <summary>
	/// The layout is a presence flag followed by the WriteValueArray or WriteIBinarizableArray
	/// layout. Value types, arrays and strings take the value path, and IBinarizable structs are
	/// then handled by WriteValueArray's own IBinarizable branch. For example, List&lt;int&gt;{5,
	/// 7} becomes true, Int32 2, Int32 5, Int32 7.
	/// </summary>
	public static void Write<T>(this BinaryWriter bw, List<T> list)
	{
		if (list != null) {
			bw.Write(true);
			if (typeof(T).IsValueType || typeof(T).IsArray || typeof(T) == typeof(string)) {
				WriteValueArray<T>(bw, list.ToArray());
			} else
			if (typeof(T).GetInterface(typeof(IBinarizable).FullName, true) != null) {
				WriteIBinarizableArray<T>(bw, list.ToArray());
			}
		} else {
			bw.Write(false);
		}
	}
	public static void Write<T>(this BinaryWriter bw, T[] array)
	{
		if (array != null) {
			bw.Write(true);
			if (typeof(T).IsValueType || typeof(T).IsArray || typeof(T) == typeof(string)) {
				WriteValueArray<T>(bw, array);
			} else
			if (typeof(T).GetInterface(typeof(IBinarizable).FullName, true) != null) {
				WriteIBinarizableArray<T>(bw, array);
			}
		} else {
			bw.Write(false);
		}
	}
	
	/// <summary>
	/// Picks the same branch as the writer so the bytes line up; a false flag yields a null list.
	/// </summary>
	public static void Read<T>(this BinaryReader br, ref List<T> list)
	{
		if (br.ReadBoolean()) {
			T[] content = new T[]{};
			if (typeof(T).IsValueType || typeof(T).IsArray || typeof(T) == typeof(string)) {
				ReadValueArray<T>(br, ref content);
			}
			else if (typeof(T).GetInterface(typeof(IBinarizable).FullName, true) != null) {
				ReadIBinarizableArray<T>(br, ref content);
			}
			list = new List<T>(content);
		} else {
			list = null;
		}
	}
	/// <summary>
	/// A false flag yields an empty array here rather than null, so a null array written by
	/// Write&lt;T&gt;(T[]) reads back with Length 0.
	/// </summary>
	public static void Read<T>(this BinaryReader br, ref T[] array)
	{
		if (br.ReadBoolean()) {
			if (typeof(T).IsValueType || typeof(T).IsArray || typeof(T) == typeof(string)) {
				ReadValueArray<T>(br, ref array);
			}
			else if (typeof(T).GetInterface(typeof(IBinarizable).FullName, true) != null) {
				ReadIBinarizableArray<T>(br, ref array);
			}
		} else {
			array = new T[]{};
		}
	}
	
	/// <summary>
	/// Each element goes through Write&lt;IBinarizable&gt;, so it carries its own presence flag
	/// after the Int32 count and null elements keep their place.
	/// </summary>
	internal static void WriteIBinarizableArray<T>(this BinaryWriter bw, T[] array)
	{
		bw.Write(array.Length);
		for (int i = 0; i < array.Length; i++)
		    bw.Write(array[i] as IBinarizable);
	}
	
	/// <summary>
	/// Every slot is first created with the parameterless constructor and then filled by Read; a
	/// false element flag replaces that slot with null.
	/// </summary>
	internal static void ReadIBinarizableArray<T>(this BinaryReader br, ref T[] array)
	{
		var constructor = typeof(T).GetConstructor(new Type[]{});
		if (constructor == null) {
			throw new Exception("The element requires a parameterless constructor to be correctly debinarized");
		}
		
		int size = br.ReadInt32();
		array = new T[size];
		for (int i = 0; i < size; i++) {
			var content = constructor.Invoke(null) as IBinarizable;
			br.Read<IBinarizable>(ref content);
			array[i] = (T)content;
		}
	}
	
	/// <summary>
	/// Dispatches on T because a boxed array cannot be written generically. Each branch writes an
	/// Int32 length and then each element with BinaryWriter's matching overload, which
	/// length-prefixes strings by itself. Unsupported element types throw.
	/// </summary>
	internal static void WriteValueArray<T>(this BinaryWriter bw, object boxed_array)
	{
		if (typeof(T) == typeof(int))
		{
			var array = (int[])boxed_array;
			bw.Write(array.Length);
			for (int i = 0; i < array.Length; i++) bw.Write(array[i]);
		}
		
		else if (typeof(T) == typeof(string))
		{
			var array = (string[])boxed_array;
			bw.Write(array.Length);
			for (int i = 0; i < array.Length; i++) bw.Write(array[i]);
		}
		
		else if (typeof(T) == typeof(bool))
		{
			var array = (bool[])boxed_array;
			bw.Write(array.Length);
			for (int i = 0; i < array.Length; i++) bw.Write(array[i]);
		}
		
		else if (typeof(T) == typeof(long))
		{
			var array = (long[])boxed_array;
			bw.Write(array.Length);
			for (int i = 0; i < array.Length; i++) bw.Write(array[i]);
		}
		
		else if (typeof(T) == typeof(float))
		{
			var array = (float[])boxed_array;
			bw.Write(array.Length);
			for (int i = 0; i < array.Length; i++) bw.Write(array[i]);
		}
		
		else if (typeof(T).GetInterface(typeof(IBinarizable).FullName, true) != null)
		{
			var array = (T[])boxed_array;
			bw.Write(array.Length);
			for (int i = 0; i < array.Length; i++)
			    bw.Write(array[i] as IBinarizable);
		}
		
		else if (typeof(T) == typeof(string[])) {
			var array = (string[][])boxed_array;
			bw.Write(array.Length);
			for (int i = 0; i < array.Length; i++)
			{
				WriteValueArray<string>(bw, array[i]);
			}
		}
		
		else if (typeof(T) == typeof(int[])) {
			var array = (int[][])boxed_array;
			bw.Write(array.Length);
			for (int i = 0; i < array.Length; i++)
			{
				WriteValueArray<int>(bw, array[i]);
			}
		}
		else 
			throw new Exception("WriteValueArray is not supported for " + typeof(T) + " types");
	}
	
	/// <summary>
	/// Must mirror WriteValueArray branch by branch. ReadInt32, ReadString, ReadBoolean, ReadInt64
	/// and ReadSingle match the writer overloads used for each type, which keeps the byte layout in
	/// step.
	/// </summary>
	internal static void ReadValueArray<T>(this BinaryReader br, ref T[] out_array)
	{
		if (typeof(T) == typeof(int))
		{
			var array = new int[br.ReadInt32()];
			for (int i = 0; i < array.Length; i++)
				array[i] = br.ReadInt32();
			out_array = array as T[];
		}
		
		else if (typeof(T) == typeof(string))
		{
			var array = new string[br.ReadInt32()];
			for (int i = 0; i < array.Length; i++)
				array[i] = br.ReadString();
			out_array = array as T[];
		}
		
		else if (typeof(T) == typeof(bool))
		{
			var array = new bool[br.ReadInt32()];
			for (int i = 0; i < array.Length; i++)
				array[i] = br.ReadBoolean();
			out_array = array as T[];
		}
		
		else if (typeof(T) == typeof(long))
		{
			var array = new long[br.ReadInt32()];
			for (int i = 0; i < array.Length; i++)
				array[i] = br.ReadInt64();
			out_array = array as T[];
		}
		
		else if (typeof(T) == typeof(float))
		{
			var array = new float[br.ReadInt32()];
			for (int i = 0; i < array.Length; i++)
				array[i] = br.ReadSingle();
			out_array = array as T[];
		}
		
		else if (typeof(T).GetInterface(typeof(IBinarizable).FullName, true) != null)
		{
			// Structs normally declare no parameterless constructor, so GetConstructor would find
			// none; Activator.CreateInstance builds the default value instead.
			if (typeof(T).IsValueType)
			{
				int size = br.ReadInt32();
				T[] result = new T[size];
				for (int i = 0; i < size; i++) {
					IBinarizable element = Activator.CreateInstance(typeof(T)) as IBinarizable;
					br.Read<IBinarizable>(ref element);
					result[i] = (T)element;
				}
				out_array = result;
			}
			else
			{
				var constructor = typeof(T).GetConstructor(new Type[]{});
				if (constructor == null) {
					throw new Exception("The element requires a parameterless constructor to be correctly debinarized");
				}
				
				int size = br.ReadInt32();
				T[] result = new T[size];
				for (int i = 0; i < size; i++) {
					var content = constructor.Invoke(null) as IBinarizable;
					br.Read<IBinarizable>(ref content);
					result[i] = (T)content;
				}
				out_array = result;
			}
		}
		
		else if (typeof(T) == typeof(int[])) {
			int size = br.ReadInt32();
			var array = new int[size][];
			for (int i = 0; i < size; i++)
			{
				br.ReadValueArray<int>(ref array[i]);
			}
			out_array = array as T[];
		}
		
		else if (typeof(T) == typeof(string[])) {
			int size = br.ReadInt32();
			var array = new string[size][];
			for (int i = 0; i < size; i++)
			{
				br.ReadValueArray<string>(ref array[i]);
			}
			out_array = array as T[];
		}
		
		else 
			throw new Exception("ReadValueArray is not supported for " + typeof(T) + " types");
	}
	
	/// <summary>
	/// Lists share the bare array layout here, with no leading presence flag, unlike
	/// Write&lt;T&gt;(List&lt;T&gt;).
	/// </summary>
	internal static void WriteValueList<T>(this BinaryWriter bw, object boxed_list)
	{
		T[] array = (boxed_list as List<T>).ToArray();
		WriteValueArray<T>(bw, array);
	}
	
	internal static List<T> ReadValueList<T>(this BinaryReader br)
	{
		T[] array = new T[]{};
		ReadValueArray<T>(br, ref array);
		return new List<T>(array);
	}
}


/// <summary>
/// A Dictionary that can travel as XML through IXmlSerializable or as bytes through IBinarizable.
/// </summary>
public class SDictionary<TKey, TValue>: Dictionary<TKey, TValue>, IXmlSerializable, IBinarizable
{
	/// <summary>
	/// Static fields in a generic class exist once per closed type, so each TKey and TValue pair
	/// builds its serializers once.
	/// </summary>
	static XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
	static XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));
	
	public SDictionary() : base() {}
	
	
	public XmlSchema GetSchema()
	{
	    return null;
	}
	
	
	/// <summary>
	/// Expects item elements that each hold key and then value, in the order WriteXml emits them.
	/// Entries are added with Add, so a duplicate key throws.
	/// </summary>
	public void ReadXml(XmlReader reader)
	{
	    bool wasEmpty = reader.IsEmptyElement;
	    reader.Read();
	
	    if (wasEmpty)
	        return;
	
	    while (reader.NodeType != XmlNodeType.EndElement)
	    {
	        reader.ReadStartElement("item");
	
	        reader.ReadStartElement("key");
	        TKey key = (TKey)keySerializer.Deserialize(reader);
	        reader.ReadEndElement();
	
	        reader.ReadStartElement("value");
	        TValue value = (TValue)valueSerializer.Deserialize(reader);
	        reader.ReadEndElement();
			
	        this.Add(key, value);
			
	        reader.ReadEndElement();
	        // Skips whitespace and comments between items so the loop condition sees either the
	        // next item or the wrapper's end tag.
	        reader.MoveToContent();
	    }
	    reader.ReadEndElement();
	}
	
	public void WriteXml(XmlWriter writer)
	{
	    foreach (TKey key in this.Keys)
	    {
	        writer.WriteStartElement("item");
	
	        writer.WriteStartElement("key");
	        keySerializer.Serialize(writer, key);
	        writer.WriteEndElement();
	
	        writer.WriteStartElement("value");
	        TValue value = this[key];
	        valueSerializer.Serialize(writer, value);
	        writer.WriteEndElement();
	
	        writer.WriteEndElement();
	    }
	}
	
	
	/// <summary>
	/// A Dictionary's Keys and Values enumerate in matching order, so index i in both lists forms
	/// one pair, and binary_read relies on that pairing.
	/// </summary>
	public virtual void binary_write(BinaryWriter bw)
	{
		bw.Write(new List<TKey>(this.Keys));
		bw.Write(new List<TValue>(this.Values));
	}
	
	public virtual void binary_read(BinaryReader br)
	{
		// Clearing first keeps old entries from surviving the load, and indexer assignment lets a
		// repeated key keep its later value.
		this.Clear();
		var keys = new List<TKey>();
		var values = new List<TValue>();
		(br as BinaryReader).Read(ref keys);
		(br as BinaryReader).Read(ref values);
		for (int i = 0; i < keys.Count; i++)
			this[keys[i]] = values[i];
	}
}


public class RDictionary<TKey, TValue>: SDictionary<TKey, TValue>, IBinarizable
{
	public RDictionary() {}
	
	
	/// <summary>
	/// Hides the base indexer, so only a call through an RDictionary-typed reference returns
	/// default(TValue) for a missing key; through SDictionary or Dictionary a missing key still
	/// throws.
	/// </summary>
	public new TValue this[TKey key] {
		get { if (ContainsKey(key)) return base[key]; return default(TValue); }
		set { base[key] = value; }
	}
	
	public void Remove_if(Predicate<TValue> predicate)
	{
		// Keys are copied first because removing from a Dictionary while enumerating it
		// invalidates the enumerator.
		TKey[] key_array = new TKey[this.Keys.Count];
		this.Keys.CopyTo(key_array, 0);
		foreach (TKey key in key_array)
			if (predicate(this[key])) this.Remove(key);
	}
	
	public void Remove_if(Predicate<TKey> predicate)
	{
		TKey[] key_array = new TKey[this.Keys.Count];
		this.Keys.CopyTo(key_array, 0);
		foreach (TKey key in key_array)
			if (predicate(key)) this.Remove(key);
	}
	
	public void Remove_if(Func<TKey, TValue, bool> predicate)
	{
		// Snapshots the pairs so entries can be removed during the loop.
		var pair_array = System.Linq.Enumerable.ToArray(this);
		foreach (KeyValuePair<TKey, TValue> pair in pair_array)
			if (predicate(pair.Key, pair.Value)) this.Remove(pair.Key);
	}
	
	
	/// <summary>
	/// Keys are shared, while each value is copied through ICloneable, so every TValue stored must
	/// implement it.
	/// </summary>
	public RDictionary<TKey, TValue> Clone()
	{
		var result = new RDictionary<TKey, TValue>();
		foreach (var key in this.Keys)
		{
			result[key] = (TValue)(this[key] as System.ICloneable).Clone();
		}
		return result;
	}
	
	
	public override void binary_read(BinaryReader br)
	{
		base.binary_read(br);
	}
	
	public override void binary_write(BinaryWriter bw)
	{
		base.binary_write(bw);
	}
	
	public bool empty { get { return this.Keys.Count == 0; } }
	public bool include_qm(TKey key) { return this.ContainsKey(key); }
	/// <summary>
	/// Returns true for an empty list, since then no key can be missing.
	/// </summary>
	public bool include_qm(RList<TKey> keys) { foreach (TKey key in keys) if (!ContainsKey(key)) return false; return true; }
	public void each_pair(System.Action<TKey, TValue> action) { foreach (var key in this.Keys) action(key, this[key]); }
}

}
