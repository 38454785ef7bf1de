/*
 * Records edits to keyed parameters and keeps only the last operation for each key. AddOriginal
 * registers baseline items and empties the pending queues. AddNew, AddEdit and AddDel first remove
 * the key from all three queues, then file it according to whether it is in the baseline. As a
 * result, a key sits in at most one of NewItems, EditItems and DelItems.
 */
using System;
using System.Collections.Generic;

namespace VELLEREN
{
    [Serializable]
    public class EditParams
    {
        /// <summary>
        /// A key already in the baseline keeps its first value. Each call empties all three queues,
        /// so changes recorded before the latest AddOriginal are lost.
        /// </summary>
        public void AddOriginal(object key, object o)
        {
            //首先确定添加到原始值中：
            if (!originalitems.ContainsKey(key)) originalitems.Add(key,o);

            //像一个新的参数类表添加时，应该先把 新增，编辑和删除数据队列清空：
            //清空 新增，编辑和删除数据队列：
            newitems.Clear();
            edititems.Clear();
            delitems.Clear();
        }

        /// <summary>
        /// Adding a key that is already in the baseline counts as an edit, not as a new item.
        /// </summary>
        public void AddNew(object key, object o)
        {
            Clear(key);


            if (originalitems.ContainsKey(key))
            {
                edititems.Add(key, o);

            }else
            {
                //原始参数队列中没有此项代表的是：新增数据队列：
                newitems.Add(key, o);
            }

        }






        /// <summary>
        /// Deleting a key that is not in the baseline, such as one added with AddNew, only removes
        /// it from the queues and records nothing.
        /// </summary>
        public void AddDel(object key,object o)
        {
            Clear(key);


            if (originalitems.ContainsKey(key))
            {
              delitems.Add(key,o);
              
            }
        }



        /// <summary>
        /// An edit to a key outside the baseline is not recorded, but any earlier entry for that
        /// key is still cleared.
        /// </summary>
        public void AddEdit(object key, object o)
        {
            Clear(key);



            if (originalitems.ContainsKey(key))
            {
                edititems.Add(key, o);

            }
        }


        private void Clear(object key)
        {        //每次添加参数列表前，得先清空编辑和删除队列中的此项信息，

            //然后再添加：实现参数队列的添加，修改，删除保留最后一次操作的原则

            if (edititems.ContainsKey(key)) edititems.Remove(key);

            if (delitems.ContainsKey(key)) delitems.Remove(key);

            if (newitems.ContainsKey(key)) newitems.Remove(key);
        }

        private Dictionary<object, object> newitems = new Dictionary<object, object>();
        public Dictionary<object, object> NewItems
        {
            get
            {
               return  this.newitems;
            }
        }


        private Dictionary<object, object> edititems = new Dictionary<object, object>();
        public Dictionary<object, object> EditItems
        {
            get
            {
                return this.edititems;
            }
        }

        private Dictionary<object, object> delitems = new Dictionary<object, object>();
        public Dictionary<object, object> DelItems
        {
            get
            {
                return this.delitems;
            }
        }

        private Dictionary<object, object> originalitems = new Dictionary<object, object>();
    }
}
