/*
 * Tracks the set of selected graphic objects for a view and the selection handles drawn for them.
 * Adding or removing an object updates a membership table, notifies the object and raises the
 * view's got/lost selection events. The handle methods keep a per-object record of the handle
 * objects they place in the view's default layer, colored by focus and by whether the object is
 * the primary (first) selection. Focus changes and removals clear and rebuild those handles
 * through each object's SelectionObject.
 */
namespace drareZo {
    [System.Serializable]
    internal sealed partial class GoSelection : GoCollection {
        /// <summary>
        /// Starts focused and with black as the resize handle outline color. The pens, brush and
        /// handle table are created lazily when handles are first placed.
        /// </summary>
        public GoSelection(GoView view) {
            myView = null;
            myObjTable = new System.Collections.Hashtable();
            myHotSpot = default(System.Drawing.SizeF);
            myHandles = null;
            myBoundingHandlePen = null;
            myResizeHandlePen = null;
            myResizeHandlePenColor = System.Drawing.Color.Black;
            myResizeHandleBrush = null;
            myFocused = true;
            myView = view;
        }

        /// <summary>
        /// Silently ignores null, objects already selected, and new objects once this view's own
        /// selection holds MaximumSelectionCount items.
        /// </summary>
        public override void Add(GoObject obj) {
            if (obj != null) {
                GoView view = View;
                // Add proceeds only when the count limit is not reached and the object is not yet
                // contained. At the limit, even a new object is skipped without an error.
                if (!(!(view != null && (object)view.Selection == (object)this && Count >= view.MaximumSelectionCount) ? Contains(obj) : true)) {
                    // An object must belong either to the view's document or directly to the view.
                    // An object from any other document throws.
                    if (view != null && (object)obj.Document != (object)view.Document && (object)obj.View != (object)view) throw new System.ArgumentException("Selected objects must belong to the view or its document");
                    InternalAdd(obj);
                }
            }
        }

        /// <summary>
        /// Asks each selected object's SelectionObject to add its handles if the object can be
        /// viewed, and to remove them otherwise. Objects without a SelectionObject are skipped.
        /// </summary>
        public void RefreshSelectionObjects() {
            App.Main.GoCollectionEnumerator enumerator = GetEnumerator();
            while (enumerator.MoveNext()) {
                GoObject obj = enumerator.Current;
                GoObject selectionObject = obj.SelectionObject;
                if (selectionObject != null) if (obj.CanView()) selectionObject.AddSelectionHandles(this, obj); else selectionObject.RemoveSelectionHandles(this);
            }
        }

        /// <summary>
        /// myHandles maps an object either to a single handle or to an ArrayList of handles. The
        /// first handle is stored directly; a second one promotes the entry to a list holding both,
        /// and later handles are appended.
        /// </summary>
        public void AddHandle(GoObject obj, Handles.IGoHandle handle) {
            if (myHandles == null) myHandles = new System.Collections.Hashtable();
            object existing = myHandles[obj];
            if (existing == null) myHandles[obj] = handle; else if (existing is System.Collections.ArrayList) {
                System.Collections.ArrayList list = (System.Collections.ArrayList)existing;
                list.Add(handle);
            } else {
                System.Collections.ArrayList handles = new System.Collections.ArrayList();
                handles.Add(existing);
                handles.Add(handle);
                myHandles[obj] = handles;
            }
            // The handle's graphic is placed in the view's default layer, so it is drawn with the
            // document. DetachHandles removes it again.
            if (View != null) View.Layers.Default.Add(handle.GoObject);
        }

        private void InternalAdd(GoObject obj) {
            base.Add(obj);
            // myObjTable is used only for its keys, giving Contains a hash lookup instead of a
            // scan of the collection.
            myObjTable[obj] = null;
            GoView view = View;
            if (view != null) {
                // OnGotSelection is called only for objects in a document. The view event is
                // raised for every added object when a view is set.
                if (obj.IsInDocument) obj.OnGotSelection(this);
                view.RaiseObjectGotSelection(obj);
            }
        }

        public override bool Contains(GoObject obj) {
            if (obj == null) return false; else return myObjTable.ContainsKey(obj);
        }

        /// <summary>
        /// Creates a bounding outline handle for obj, tags it with the selected object it stands
        /// for, and registers it. It returns null if obj makes no handle or the handle has no
        /// graphic.
        /// </summary>
        public Handles.IGoHandle SelectWithOwner(GoObject obj, GoObject selectedObject) {
            Handles.IGoHandle handle = obj.CreateBoundingHandle();
            if (handle == null) return null; else {
                handle.SelectedObject = selectedObject;
                GoObject handleObject = handle.GoObject;
                if (handleObject == null) return null; else {
                    handleObject.Selectable = false;
                    GoShape shape = handleObject as GoShape;
                    if (shape != null) {
                        System.Drawing.Color color = System.Drawing.Color.LightGray;
                        GoView view = View;
                        // The color is chosen in this order: LightGray with no view, then the
                        // no-focus color when unfocused, then the primary color when obj is the
                        // SelectionObject of the first selected object, and otherwise the
                        // secondary color.
                        if (view != null) if (Focused) if (Primary != null && (object)Primary.SelectionObject == (object)obj) color = view.PrimarySelectionColor; else color = view.SecondarySelectionColor; else color = view.NoFocusSelectionColor;
                        float penWidth = view != null ? view.BoundingHandlePenWidth : 0f;
                        // Pen width is given in view pixels and divided by the world scale, so the
                        // outline stays the same on screen at any zoom. For example, width 2 at
                        // scale 0.5 gives 4 document units. Zero, and no view, give zero.
                        float width = penWidth == 0f ? 0f : penWidth / view.WorldScale.Width;
                        // One cached pen is shared by all bounding handles and replaced only when
                        // its color or width no longer matches. This is why a zoom change gives
                        // new pens.
                        if (myBoundingHandlePen == null || Manuscript2.AppHelper.GetPenColor(color, myBoundingHandlePen) != color || myBoundingHandlePen.Width != width) myBoundingHandlePen = new System.Drawing.Pen(color, width);
                        shape.Pen = myBoundingHandlePen;
                        // A null brush leaves the outline handle unfilled, so the object under it
                        // stays visible.
                        shape.Brush = null;
                    }
                    AddHandle(obj, handle);
                    return handle;
                }
            }
        }

        /// <summary>
        /// Places a handle centered on location. For example, a 6x6 handle at location (100,50) and
        /// scale 1 gets bounds (97,47,6,6).
        /// </summary>
        public Handles.IGoHandle PlaceHandle(GoObject obj, GoObject selectedObject, System.Drawing.PointF location, int handleId, bool resizable) {
            Handles.IGoHandle handle = obj.CreateResizeHandle(handleId);
            if (handle == null) return null; else {
                handle.HandleID = handleId;
                handle.SelectedObject = selectedObject;
                GoObject handleObject = handle.GoObject;
                if (handleObject == null) return null; else {
                    GoView view = View;
                    System.Drawing.SizeF size = handleObject.Size;
                    // A handle graphic without a positive size falls back to the view's
                    // ResizeHandleSize, or to 6x6 when there is no view.
                    if (size.Width <= 0f || size.Height <= 0f) if (view != null) size = view.ResizeHandleSize; else size = new System.Drawing.SizeF(6f, 6f);
                    if (view != null) {
                        // Dividing by the world scale on each axis keeps the handle the same size
                        // on screen. At scale 2, a 6x6 handle becomes 3x3 document units.
                        size.Width = size.Width / view.WorldScale.Width;
                        size.Height = size.Height / view.WorldScale.Height;
                    }
                    handleObject.Bounds = new System.Drawing.RectangleF(location.X - size.Width / 2f, location.Y - size.Height / 2f, size.Width, size.Height);
                    // Handle id 0 is made unselectable, and every other id selectable.
                    if (handleId == 0) handleObject.Selectable = false; else handleObject.Selectable = true;
                    GoShape shape = handleObject as GoShape;
                    if (shape != null) {
                        System.Drawing.Color color = System.Drawing.Color.LightGray;
                        if (view != null) if (Focused) if (Primary != null && (object)Primary.SelectionObject == (object)obj) color = view.PrimarySelectionColor; else color = view.SecondarySelectionColor; else color = view.NoFocusSelectionColor;
                        if (resizable) {
                            float penWidth = view != null ? view.ResizeHandlePenWidth : 0f;
                            float width = penWidth == 0f ? 0f : penWidth / view.WorldScale.Width;
                            // Resizable handles use the fixed resize outline color, black by
                            // default, and are filled with the selection color.
                            if (myResizeHandlePen == null || Manuscript2.AppHelper.GetPenColor(myResizeHandlePenColor, myResizeHandlePen) != myResizeHandlePenColor || myResizeHandlePen.Width != width) myResizeHandlePen = new System.Drawing.Pen(myResizeHandlePenColor, width);
                            shape.Pen = myResizeHandlePen;
                            if (myResizeHandleBrush == null || myResizeHandleBrush.Color != color) myResizeHandleBrush = new System.Drawing.SolidBrush(color);
                            shape.Brush = myResizeHandleBrush;
                        } else {
                            float penWidth = view != null ? view.ResizeHandlePenWidth : 0f;
                            // Non-resizable handles get no fill and an outline one unit wider in
                            // the selection color. For example, pen width 1 at scale 1 gives width
                            // 2.
                            float width = penWidth == 0f ? 0f : (penWidth + 1f) / view.WorldScale.Width;
                            // Both branches share myResizeHandlePen, so placing resizable and
                            // non-resizable handles in turn replaces the pen each time.
                            if (myResizeHandlePen == null || Manuscript2.AppHelper.GetPenColor(color, myResizeHandlePen) != color || myResizeHandlePen.Width != width) myResizeHandlePen = new System.Drawing.Pen(color, width);
                            shape.Pen = myResizeHandlePen;
                            shape.Brush = null;
                        }
                    }
                    AddHandle(obj, handle);
                    return handle;
                }
            }
        }

        /// <summary>
        /// Searches the handles of obj for the given id. With a list it returns the first match,
        /// and it returns null when nothing matches or no handles exist.
        /// </summary>
        public Handles.IGoHandle FindHandle(GoObject obj, int handleId) {
            if (myHandles == null) return null;
            object value = myHandles[obj];
            if (value == null) return null;
            System.Collections.ArrayList list = value as System.Collections.ArrayList;
            if (list != null) {
                foreach (Handles.IGoHandle handle in list) {
                    if (handle.HandleID == handleId) return handle;
                }
                return null;
            }
            Handles.IGoHandle single = (Handles.IGoHandle)value;
            if (single.HandleID == handleId) return single;
            return null;
        }

        /// <summary>
        /// The primary handle is the first one added for obj. An empty list gives null.
        /// </summary>
        public Handles.IGoHandle GetPrimaryHandle(GoObject obj) {
            if (myHandles != null) {
                object value = myHandles[obj];
                if (value == null) return null;
                if (!(value is System.Collections.ArrayList)) return (Handles.IGoHandle)value;
                System.Collections.ArrayList list = (System.Collections.ArrayList)value;
                if (list.Count > 0) return (Handles.IGoHandle)list[0];
            }
            return null;
        }

        public int CountHandles(GoObject obj) {
            if (myHandles == null) return 0; else {
                object value = myHandles[obj];
                if (value == null) return 0; else if (value is System.Collections.ArrayList) {
                    System.Collections.ArrayList list = (System.Collections.ArrayList)value;
                    return list.Count;
                } else return 1;
            }
        }

        /// <summary>
        /// When obj has several handles, this returns the stored list itself, so changes to it
        /// change the recorded handles. In the other cases a new list is returned.
        /// </summary>
        public System.Collections.IEnumerable GetHandles(GoObject obj) {
            if (myHandles == null) return new System.Collections.ArrayList(); else {
                object value = myHandles[obj];
                if (value == null) return new System.Collections.ArrayList(); else if (value is System.Collections.ArrayList) return (System.Collections.ArrayList)value; else {
                    System.Collections.ArrayList list = new System.Collections.ArrayList();
                    list.Add(value);
                    return list;
                }
            }
        }

        /// <summary>
        /// If the view hides the selection, the handles were cleared on LoseFocus and are rebuilt
        /// here. Otherwise they are rebuilt only when the focused and unfocused colors differ, so
        /// the new colors apply.
        /// </summary>
        public void GainFocus() {
            myFocused = true;
            if (View != null) if (View.HidesSelection) RefreshSelectionObjects(); else if (View.NoFocusSelectionColor != View.PrimarySelectionColor) {
                ClearHandles();
                RefreshSelectionObjects();
            }
        }

        /// <summary>
        /// Mirrors GainFocus. A view that hides the selection drops the handles, and otherwise they
        /// are redrawn in the no-focus color when it differs from the primary color.
        /// </summary>
        public void LoseFocus() {
            myFocused = false;
            if (View != null) if (View.HidesSelection) ClearHandles(); else if (View.NoFocusSelectionColor != View.PrimarySelectionColor) {
                ClearHandles();
                RefreshSelectionObjects();
            }
        }

        public override void Remove(GoObject obj) {
            // For an object that is not selected, any handles still recorded for it are detached.
            if (obj != null) if (Contains(obj)) InternalRemove(obj); else DetachHandles(obj);
        }

        /// <summary>
        /// Only handles are removed; selection membership is unchanged. Each selected object's
        /// SelectionObject removes its own handles, from the last selected to the first.
        /// </summary>
        public void ClearHandles() {
            App.Main.GoCollectionEnumerator backwards = Backwards;
            App.Main.GoCollectionEnumerator enumerator = backwards.GetEnumerator();
            while (enumerator.MoveNext()) {
                GoObject selectionObject = enumerator.Current.SelectionObject;
                if (selectionObject != null) selectionObject.RemoveSelectionHandles(this);
            }
        }

        private void InternalRemove(GoObject obj) {
            // The primary is read before removal because Primary is the first item. Removing it
            // makes the next item primary.
            GoObject primary = Primary;
            myObjTable.Remove(obj);
            base.Remove(obj);
            GoView view = View;
            if (view != null) {
                if (obj.IsInDocument) obj.OnLostSelection(this);
                view.RaiseObjectLostSelection(obj);
                // When the removed object was primary, the new primary gets a lost-then-got
                // notification pair, so it can refresh in the primary colors.
                if ((object)primary == (object)obj) {
                    primary = Primary;
                    if (primary != null && primary.IsInDocument) {
                        primary.OnLostSelection(this);
                        view.RaiseObjectLostSelection(primary);
                        primary.OnGotSelection(this);
                        view.RaiseObjectGotSelection(primary);
                    }
                }
            }
        }

        /// <summary>
        /// Clears each handle's SelectedObject and takes its graphic out of its layer. Without a
        /// view the layers are left alone, but the table entry is still removed.
        /// </summary>
        public void DetachHandles(GoObject obj) {
            if (myHandles != null) {
                object value = myHandles[obj];
                if (value != null) {
                    if (View != null) {
                        System.Collections.ArrayList list = value as System.Collections.ArrayList;
                        if (list != null) {
                            for (int i = 0; i < list.Count; i++) {
                                Handles.IGoHandle handle = (Handles.IGoHandle)list[i];
                                GoObject handleObject = handle.GoObject;
                                handle.SelectedObject = null;
                                if (handleObject != null) {
                                    GoLayer layer = handleObject.Layer;
                                    if (layer != null) layer.Remove(handleObject);
                                }
                            }
                        } else {
                            Handles.IGoHandle single = (Handles.IGoHandle)value;
                            single.SelectedObject = null;
                            GoObject singleObject = single.GoObject;
                            if (singleObject != null) {
                                GoLayer singleLayer = singleObject.Layer;
                                if (singleLayer != null) singleLayer.Remove(singleObject);
                            }
                        }
                    }
                    myHandles.Remove(obj);
                }
            }
        }

        public GoObject ReplaceSelection(GoObject obj) {
            if (obj == null) return null; else {
                // Does nothing when obj is already the only selected object. Otherwise it clears
                // and re-adds obj, and it returns obj even if Add declined it.
                if ((object)Primary != (object)obj || Count != 1) {
                    Clear();
                    Add(obj);
                }
                return obj;
            }
        }

        public void ToggleObject(GoObject obj) {
            if (obj != null) if (Contains(obj)) Remove(obj); else Add(obj);
        }

        public bool Focused { get { return myFocused; } set { myFocused = value; } }

        public System.Drawing.SizeF HotSpot { get { return myHotSpot; } set { myHotSpot = value; } }

        public GoObject Primary { get { return First; } }

        /// <summary>
        /// Returning the view when there is one means that locking the selection and locking the
        /// view use the same object.
        /// </summary>
        public override object SyncRoot {
            get {
                if (View != null) return View; else return this;
            }
        }

        /// <summary>
        /// Null assignments are ignored, so once set the view cannot be cleared through this
        /// property.
        /// </summary>
        public GoView View { get { return myView; } set { if (value != null) myView = value; } }
    }
}
