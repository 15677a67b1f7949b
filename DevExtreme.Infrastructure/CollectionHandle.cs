/*
 * Walks a read-only list with a cursor kept as a stack of positions, where the top of the stack is
 * the current position. PushIndex saves a copy of the position so that MoveNext and MoveBack can
 * look ahead, and PopIndex then returns to the saved position. Calls must pair so that the base
 * entry stays on the stack.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DevExtreme.Infrastructure {
    public class CollectionHandle<T> {
        private readonly IReadOnlyList<T> _collection;
        private Stack<int> _index;

        public CollectionHandle(IReadOnlyList<T> collection) {
            _collection = collection ?? throw new ArgumentNullException("collection");
            _index = new Stack<int>();
            _index.Push(0);
        }

        public CollectionHandle(CollectionHandle<T> source) {
            _collection = source._collection;
            // Enumerating a stack yields its top first, so reversing before pushing rebuilds the
            // same order: [0,3] with 3 on top clones with 3 on top.
            _index = new Stack<int>(source._index.Reverse());
        }

        public CollectionHandle<T> Clone()
            => new CollectionHandle<T>(this);

        public bool MoveNext() {
            // With an empty list, Count - 1 is -1, so both moves fail and Current throws.
            if(_index.Peek() >= _collection.Count - 1) {
                return false;
            }
            _index.Push(_index.Pop() + 1);
            return true;
        }

        public bool MoveBack() {
            if(_index.Peek() <= 0) {
                return false;
            }
            _index.Push(_index.Pop() - 1);
            return true;
        }

        public T Current => _collection[_index.Peek()];

        public bool IsLast => _index.Peek() == _collection.Count - 1;

        public void PushIndex() => _index.Push(_index.Peek());
        public void PopIndex() => _index.Pop();
    }
}
