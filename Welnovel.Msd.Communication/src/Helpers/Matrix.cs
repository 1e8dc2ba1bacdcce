/*
 * Dense matrix of doubles for small linear-algebra jobs such as inverting a matrix or solving a
 * linear system. The named methods Multiply, Add, Subtract, Transpose, Invert and
 * GaussJordanElimination change the instance and return it for chaining. The operators work on a
 * copy and leave their left operand as it was. GaussJordanElimination reduces this matrix and
 * applies the same row steps to companion matrices, which is how Invert and linear solves get
 * their answers.
 */
using System;
using System.Text;

namespace Welnovel.Msd.Communication.Helpers
{
    internal class Matrix
    {
        /// <summary>
        /// Multiply, Transpose and Invert replace this array rather than resize it, so an array
        /// taken earlier through the implicit conversion no longer follows this instance after
        /// those calls.
        /// </summary>
        private double[,] _matrix;

        /// <summary>
        /// Wraps the given array without copying, so later edits through either reference are seen
        /// by both.
        /// </summary>
        public Matrix(double[,] matrix)
        {
            _matrix = matrix;
        }

        /// <summary>
        /// Defaults to a single column, for vectors such as right-hand sides.
        /// </summary>
        public Matrix(int rows, int cols = 1) : this(new double[rows, cols])
        {
        }

        /// <summary>
        /// The column defaults to 0 so a column vector can be indexed by row alone.
        /// </summary>
        public double this[int row, int col = 0]
        {
            get { return _matrix[row, col]; }
            set { _matrix[row, col] = value; }
        }

        public int Rows
        {
            get { return _matrix.GetLength(0); }
        }

        public int Cols
        {
            get { return _matrix.GetLength(1); }
        }

        public Matrix Clone()
        {
            var matrix = new Matrix(Rows, Cols);
            for (var row = 0; row < Rows; row++)
            {
                for (var col = 0; col < Cols; col++)
                {
                    matrix[row, col] = this[row, col];
                }
            }
            return matrix;
        }

        public static Matrix Identity(int size)
        {
            var matrix = new Matrix(size, size);
            for (var row = 0; row < size; row++)
            {
                matrix[row, row] = 1;
            }
            return matrix;
        }

        /// <summary>
        /// Puts each row on its own line, with columns separated by tabs.
        /// </summary>
        public override string ToString()
        {
            var output = new StringBuilder();
            for (int row = 0; row < Rows; row++)
            {
                output.Append(this[row, 0]);
                for (int col = 1; col < Cols; col++)
                {
                    output.Append('\t').Append(this[row, col]);
                }
                output.AppendLine();
            }
            return output.ToString();
        }		
		
        /// <summary>
        /// Hands out the backing array itself.
        /// </summary>
        public static implicit operator double[,](Matrix matrix)
        {
            return matrix._matrix;
        }

        /// <summary>
        /// Standard row-by-column product, e.g. a 2x3 times a 3x1 gives a 2x1. The result is built
        /// in a new array that then becomes this instance's array, so the operand may be this same
        /// matrix.
        /// </summary>
        public Matrix Multiply(Matrix matrix)
        {
            var cols = Cols;
            if (cols != matrix.Rows)
            {
                throw new ArgumentException("Multiply: Cols != matrix.Rows");
            }
            var res = new Matrix(Rows, matrix.Cols);
            for (var row1 = 0; row1 < Rows; row1++)
            {
                for (var col2 = 0; col2 < matrix.Cols; col2++)
                {
                    for (var col1 = 0; col1 < cols; col1++)
                    {
                        // res starts zeroed, so the dot product accumulates directly into it.
                        res[row1, col2] += this[row1, col1] * matrix[col1, col2];						
                    }
                }
            }
            _matrix = res;
            return this;
        }

        public static Matrix operator *(Matrix matrix1, Matrix matrix2)
        {
            // The wrapper shares matrix1's array, but Multiply swaps a new array into the wrapper
            // only, leaving matrix1 untouched.
            return new Matrix(matrix1).Multiply(matrix2);
        }

        public Matrix Add(Matrix matrix)
        {            
            if (Rows != matrix.Rows || Cols != matrix.Cols)
            {
                throw new ArgumentException("Add: Rows != matrix.Rows || Cols != matrix.Cols");
            }
            for (var row = 0; row < Rows; row++)
            {
                for (var col = 0; col < Cols; col++)
                {
                    this[row, col] += matrix[row, col];
                }
            }
            return this;
        }

        public static Matrix operator +(Matrix matrix1, Matrix matrix2)
        {
            // Clones first because Add works in place.
            return matrix1.Clone().Add(matrix2);
        }

        public Matrix Subtract(Matrix matrix)
        {
            if (Rows != matrix.Rows || Cols != matrix.Cols)
            {
                throw new ArgumentException("Subtract: Rows != matrix.Rows || Cols != matrix.Cols");
            }
            for (var row = 0; row < Rows; row++)
            {
                for (var col = 0; col < Cols; col++)
                {
                    this[row, col] -= matrix[row, col];
                }
            }
            return this;
        }

        public static Matrix operator -(Matrix matrix1, Matrix matrix2)
        {
            return matrix1.Clone().Subtract(matrix2);
        }

        public Matrix Transpose()
        {
            // The result has swapped dimensions, so it is built separately and then takes over as
            // this instance's array.
            var clone = new Matrix(Cols, Rows);
            for (var rowClone = 0; rowClone < clone.Rows; rowClone++)
            {
                for (var colClone = 0; colClone < clone.Cols; colClone++)
                {
                    clone[rowClone, colClone] = this[colClone, rowClone];
                }
            }
            _matrix = clone;
            return this;
        }

        /// <summary>
        /// Elementary row scaling used by elimination. A zero factor is rejected because it would
        /// wipe the row, and a factor of 1 is skipped as a no-op.
        /// </summary>
        private void MultiplyRow(int row, double value)
        {
            if (value.IsZero())
            {
                throw new ArgumentException("MultiplyRow: value == 0");
            }
            if (value.IsEqual(1))
            {
                return;
            }
            for (var col = 0; col < Cols; col++)
            {
                this[row, col] *= value;
            }
        }

        /// <summary>
        /// Adds value times row2 to row1. A zero factor changes nothing and is skipped.
        /// </summary>
        private void SumRows(int row1, int row2, double value)
        {
            if (value.IsZero())
            {
                return;
            }
            if (row1 == row2)
            {
                throw new ArgumentException("SumRows: row1 == row2");
            }
            for (var col = 0; col < Cols; col++)
            {
                this[row1, col] += this[row2, col] * value;
            }
        }

        private void SwapRows(int row1, int row2)
        {
            for (var col = 0; col < Cols; col++)
            {
                var value = this[row1, col];
                this[row1, col] = this[row2, col]; 
                this[row2, col] = value;
            }
        }

        /// <summary>
        /// Gauss-Jordan elimination with partial pivoting. For each column, the row with the
        /// largest absolute value at or below the diagonal is swapped up, the pivot row is scaled
        /// to 1 and that column is cleared in every other row. Each companion matrix needs as many
        /// rows as this one and gets the same swaps, scalings and sums, so passing a right-hand
        /// side b leaves the solution of Ax = b in it. A column whose pivot is exactly zero is left
        /// unreduced rather than failing.
        /// </summary>
        public Matrix GaussJordanElimination(params Matrix[] matrices)
        {
            for (var row1 = 0; row1 < Rows; row1++)
            {
                var rowPivot = row1;
                for (var row2 = row1 + 1; row2 < Rows; row2++)
                {
                    if (Math.Abs(this[row2, row1]) > Math.Abs(this[rowPivot, row1]))
                    {
                        rowPivot = row2;
                    }
                }
                if (rowPivot != row1)
                {
                    SwapRows(rowPivot, row1);
                    foreach (var matrix in matrices)
                    {
                        matrix.SwapRows(rowPivot, row1);
                    }
                }
                if (!this[row1, row1].IsZero())
                {
                    var value = 1 / this[row1, row1];
                    MultiplyRow(row1, value);
                    foreach (var matrix in matrices)
                    {
                        matrix.MultiplyRow(row1, value);
                    }
                    for (var row2 = 0; row2 < Rows; row2++)
                    {
                        if (row2 != row1)
                        {
                            // This is the negated entry in the pivot column, so adding that
                            // multiple of the pivot row, whose pivot is now 1, zeroes the entry.
                            value = -this[row2, row1];
                            SumRows(row2, row1, value);
                            foreach (var matrix in matrices)
                            {
                                matrix.SumRows(row2, row1, value);
                            }
                        }
                    }
                }
            }
            return this;
        }

        /// <summary>
        /// Reduces this matrix toward the identity while the same steps turn an identity into the
        /// inverse, which then replaces this matrix's contents. Example: diag(2, 4) becomes
        /// diag(0.5, 0.25).
        /// </summary>
        public Matrix Invert()
        {
            var inverse = Identity(Rows);
            GaussJordanElimination(inverse);
            _matrix = inverse;
            return this;
        }
    }
}
