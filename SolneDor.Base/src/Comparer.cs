using System;
using System.Collections.Generic;

namespace SolneDor.Base
{
    /// <summary>
    /// Eine Implementierung von IComparer, die auf Lambda-Ausdrücken basiert.
    /// </summary>
    /// <typeparam name="T">Der Typ der Objekte</typeparam>
    public class Comparer<T> : IComparer<T>
    {
        /// <summary>
        /// Der Ausdruck den die Instanz zum Vergleich der Objekte benutzt.
        /// </summary>
        private Func<T, T, int> _func;
        
        /// <summary>
        /// Erzeugt ein neues Comparer-Objekt.
        /// </summary>
        /// <param name="func">Der Lambdaausdruck der zum Vergleich von zwei Objekten verwendet wird.</param>
        public Comparer(Func<T, T, int> func)
        {
            // The function is stored unchecked; a null func fails only at the first comparison.
            _func = func;
        }

        /// <summary>
        /// Berechnet anhand des eigentlichen Lambda-Ausdrucks das Vergleich-Ergebnis.
        /// <para>Diese Methode wird auch vom Framework selbst verwendet.</para>
        /// Bei Erzeug einer Instanz vom Typ Comparer mit einem Vergleichstyp,
        /// wie bspw.: Comparer&lt;Person&gt; wird zunächst der Aufruf der Methode Compare(T objectA, T objectB) hervorgerufen. 
        /// Daraufhin ruft die Methode selbst den privaten Lambda-Ausdruck negativ/positiv oder auch 0 zurück. 
        /// Man erhält also einen Funktionsaufrufbaum vom Framework über LINQ bis hin zu Comparer bis hin zum Lambda-Ausdruck selbst. 
        /// </summary>
        /// <param name="object1">Das erste zu vergleichende Objekt</param>
        /// <param name="object2">Das zweite zu vergleichende Objekt</param>
        /// <returns>Ist die Bedingung des Lambda-Ausdrucks wahr, so wird object1 kleiner als object2 gewertet und abhängig von diesem Ergebnis von der &quot;higher-order function&quot; gehandelt.</returns>
        public int Compare(T object1, T object2)
        {
            // Per IComparer the result is negative when object1 sorts first, zero when equal and
            // positive otherwise; sorting needs the function to be consistent for all pairs.
            return _func(object1, object2);
        }
    }
}
