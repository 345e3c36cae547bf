/*
 * Binds the RPG data types to XNA content-pipeline readers. Two generic readers, one for arrays
 * and one for single objects, pass the target by ref to input.Read for IBinarizable types. Each
 * empty subclass fixes the type argument, so every data type gets a concrete, non-generic reader
 * class.
 */
using System;
using Microsoft.Xna.Framework.Content;
using RPG;
using GenericsPlus;

namespace RGSS_XNA
{
    #region Array reading fun.
    public class CustomArrayReader<T> : ContentTypeReader<T[]> where T : IBinarizable, new()
    {
        /// <summary>
        /// Reads only when no instance is supplied; input.Read receives the null array by ref and
        /// has to assign it. A supplied array is returned as is, without reading.
        /// </summary>
        protected override T[] Read(ContentReader input, T[] existingInstance)
        {
            if (existingInstance == null)
                input.Read(ref existingInstance);

            return existingInstance;
        }
    }

    public class CustomReader_Actors : CustomArrayReader<Actor> { }
    public class CustomReader_Items : CustomArrayReader<Item> { }
    public class CustomReader_Enemies : CustomArrayReader<Enemy> { }
    public class CustomReader_Animations : CustomArrayReader<Animation> { }
    public class CustomReader_Armors : CustomArrayReader<Armor> { }
    public class CustomReader_Classes : CustomArrayReader<Class> { }
    public class CustomReader_Troops : CustomArrayReader<Troop> { }
    public class CustomReader_Weapons : CustomArrayReader<Weapon> { }
    public class CustomReader_MapInfos : CustomArrayReader<MapInfos> { }
    public class CustomReader_Skills : CustomArrayReader<Skill> { }
    public class CustomReader_States : CustomArrayReader<State> { }
    public class CustomReader_Tilesets : CustomArrayReader<Tileset> { }

 
    #endregion
    #region T reading fun
    public class CustomReader<T> : ContentTypeReader<T>where T : IBinarizable, new()
    {
        protected override T Read(ContentReader input, T existingInstance)
        {
            // The new() constraint lets the reader create an empty T first, which input.Read then
            // fills by ref. A supplied instance is returned without reading.
            if (existingInstance == null)
            {
                existingInstance = new T();
                input.Read(ref existingInstance);
            }
            return existingInstance;
        }
    }
    public class CustomReader_System : CustomReader<RPG.System> { }
    public class CustomReader_SDictionary : CustomReader<SDictionary<int, Table>> { }

    #endregion
    #region Single reading

    /// <summary>
    /// Common events are stored as an array, so this uses the array reader.
    /// </summary>
    public class CustomReader_CommonEvents : CustomArrayReader<CommonEvent> { }
    /// <summary>
    /// Delegates straight to CustomReader&lt;Map&gt;.Read and returns its result unchanged.
    /// </summary>
    public class CustomReader_Map : CustomReader<Map> { protected override Map Read(ContentReader input, Map existingInstance)
    {
        var a= base.Read(input, existingInstance);

        return a;
    }
    }
    #endregion



}
