/*
 * Walks a graph of members depth-first, letting a callback choose which neighbours to visit next
 * and what parameter to pass them. One visited set built with ReferenceComparer is shared by the
 * whole walk, so each member is processed at most once even when cycles or several paths lead to
 * it.
 */
using System;
using System.Collections.Generic;

namespace DevExtreme.Infrastructure.Helpers {
    public static class VisitingHelper {
        public delegate void ProcessingDelegate<TMember, TParam>(TMember member, Action<IEnumerable<TMember>, TParam> visitingDelegate, TParam param);

        public static void Visit<TMember, TParam>(IEnumerable<TMember> members, ProcessingDelegate<TMember, TParam> process, TParam initParams) {
            Visit(members, process, initParams, new HashSet<TMember>(new ReferenceComparer<TMember>()));
        }

        private static void Visit<TMember, TParam>(IEnumerable<TMember> members, ProcessingDelegate<TMember, TParam> process, TParam extraParams, ICollection<TMember> visited) {
            foreach(var member in members) {
                if(!visited.Contains(member)) {
                    visited.Add(member);
                    // The member is marked before process runs, so a callback that leads back to
                    // it skips it; recursion happens only if process calls the supplied delegate.
                    process(member, (nextMembers, nextExtraParams) => {
                        Visit(nextMembers, process, nextExtraParams, visited);
                    }, extraParams);
                }
            }
        }
    }
}
