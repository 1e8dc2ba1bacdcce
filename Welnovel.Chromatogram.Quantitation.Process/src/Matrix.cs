/*
 * Holds a dense matrix of doubles in a two-dimensional array and provides the arithmetic the
 * least-squares fitting needs: products, sums, differences, transposition and Gauss–Jordan
 * reduction with partial pivoting. Multiply, Add, Subtract, Transpose, GaussJordanElimination and
 * Invert change the instance they are called on and return it for chaining. The operators copy the
 * left operand first. The reduction repeats every row operation on any extra matrices passed to
 * it, so Invert can turn an identity matrix into the inverse and a caller can solve a right-hand
 * side in the same pass.
 */
using System;
using System.Text;

using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Chromatogram.Quantitation.Process
{
    /// <summary>Матрица</summary>
    internal class Matrix
    {
        /// <summary>Элементы матрицы</summary>
        private double[,] _matrix;

        /// <summary>
        /// Wraps the given array without copying it, so writes through the indexer also show up in
        /// the caller's array, and the reverse.
        /// </summary>
        public Matrix(double[,] matrix)
        {
            _matrix = matrix;
        }

        /// <summary>
        /// Allocates a zero-filled rows×cols array; cols defaults to 1, giving a column vector that
        /// the single-index indexer can address.
        /// </summary>
        public Matrix(int rows, int cols = 1)
            : this(new double[rows, cols])
        {
        }

        /// <summary>Значение элемента матрицы</summary>
        public double this[int row, int col = 0]
        {
            get { return _matrix[row, col]; }
            set { _matrix[row, col] = value; }
        }

        /// <summary>Количество строк матрицы</summary>
        public int Rows
        {
            get { return _matrix.GetLength(0); }
        }

        /// <summary>Количество столбцов матрицы</summary>
        public int Cols
        {
            get { return _matrix.GetLength(1); }
        }

        /// <summary>Копия матрицы</summary>
        public Matrix Clone()
        {
            Matrix matrix = new Matrix(Rows, Cols);
            for (int i = 0; i < Rows; i++)
            {
                for (int j = 0; j < Cols; j++)
                    matrix[i, j] = this[i, j];
            }
            return matrix;
        }

        /// <summary>Единичная матрица</summary>
        public static Matrix Identity(int size)
        {
            Matrix matrix = new Matrix(size, size);
            for (int i = 0; i < size; i++)
                matrix[i, i] = 1.0;
            return matrix;
        }

        /// <summary>Строковое представление матрицы</summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < Rows; i++)
            {
                builder.Append(this[i, 0]);
                for (int j = 1; j < Cols; j++)
                    builder.Append('\t').Append(this[i, j]);
                builder.AppendLine();
            }
            return builder.ToString();
        }

        /// <summary>Неявное приведение к двумерному массиву</summary>
        public static implicit operator double[,] (Matrix matrix)
        {
            // Hands out the live backing array, not a copy; Multiply, Transpose and Invert later
            // assign a new array, so a reference taken before those calls keeps the old values.
            return matrix._matrix;
        }

        /// <summary>Умножение матриц</summary>
        public Matrix Multiply(Matrix matrix)
        {
            int cols = Cols;
            if (cols != matrix.Rows)
                throw new ArgumentException("Multiply: Cols != matrix.Rows");

            // Each result element is the dot product of a row of this matrix and a column of the
            // argument, so a 2×3 times a 3×1 gives a 2×1. The new array replaces the backing field
            // only after the loops end, so this matrix's original values are read throughout.
            double[,] result = new double[Rows, matrix.Cols];
            for (int i = 0; i < Rows; i++)
            {
                for (int j = 0; j < matrix.Cols;j++ )
                {
                    for (int k = 0; k < cols; k++)
                    {
                        result[i, j] += this[i, k] * matrix[k, j];
                    }
                }
            }
            _matrix = result;
            return this;
        }

        /// <summary>Умножение матриц</summary>
        public static Matrix operator *(Matrix matrix1, Matrix matrix2)
        {
            // new Matrix(matrix1) shares matrix1's array through the implicit conversion, but
            // Multiply assigns a freshly built array to the wrapper, so matrix1's elements stay
            // unchanged.
            return new Matrix(matrix1).Multiply(matrix2);
        }
        
        public Matrix Add(Matrix matrix)
        {
            if (Rows != matrix.Rows || Cols != matrix.Cols)
                throw new ArgumentException("Add: Rows != matrix.Rows || Cols != matrix.Cols");

            for (int i = 0; i < Rows; i++)
            {
                for (int j = 0; j < Cols; j++)
                    this[i, j] += matrix[i, j];
            }
            return this;
        }
        
        public static Matrix operator +(Matrix matrix1, Matrix matrix2)
        {
            // Clone comes first because Add writes into the matrix it is called on; the same holds
            // for Subtract below.
            return matrix1.Clone().Add(matrix2);
        }
        
        public Matrix Subtract(Matrix matrix)
        {
            if (Rows != matrix.Rows || Cols != matrix.Cols)
                throw new ArgumentException("Subtract: Rows != matrix.Rows || Cols != matrix.Cols");

            for (int i = 0; i < Rows; i++)
            {
                for (int j = 0; j < Cols; j++)
                    this[i, j] -= matrix[i, j];
            }
            return this;
        }
        
        public static Matrix operator -(Matrix matrix1, Matrix matrix2)
        {
            return matrix1.Clone().Subtract(matrix2);
        }
        
        /// <summary>Транспонирование матрицы</summary>
        public Matrix Transpose()
        {
            Matrix matrix = new Matrix(Cols, Rows);
            for (int i = 0; i < matrix.Rows; i++)
            {
                for (int j = 0; j < matrix.Cols; j++)
                    matrix[i, j] = this[j, i];
            }
            // The instance takes the transposed array, so its Rows and Cols are swapped from here
            // on.
            _matrix = matrix;
            return this;
        }

        private void MultiplyRow(int row, double value)
        {
            // A zero factor would wipe the row, so it is refused; a factor equal to 1 leaves the
            // row unchanged, so the loop is skipped.
            if (value.IsZero())
                throw new ArgumentException("MultiplyRow: value == 0");
            if (value.IsEqual(1.0))
                return;

            for (int col = 0; col < Cols; col++)
                this[row, col] *= value;
        }
        
        private void SumRows(int row1, int row2, double value)
        {
            // Adds value times row2 to row1. A zero factor changes nothing and returns early, and
            // a row may not be added to itself.
            if (value.IsZero())
                return;
            if (row1 == row2)
                throw new ArgumentException("SumRows: row1 == row2");

            for (int col = 0; col < Cols; col++)
                this[row1, col] += this[row2, col] * value;
        }

        /// <summary>Перестановка строк матрицы</summary>
        private void SwapRows(int row1, int row2)
        {
            for (int col = 0; col < Cols; col++)
            {
                double temp = this[row1, col];
                this[row1, col] = this[row2, col];
                this[row2, col] = temp;
            }
        }

        /// <summary>Метод жордановых исключений</summary>
        public Matrix GaussJordanElimination(params Matrix[] matrices)
        {
            // Uses the diagonal as the pivot position for each row, so it reads this[row, row] for
            // every row and needs at least as many columns as rows. Every extra matrix receives
            // the same row operations and must have at least Rows rows.
            for (int row = 0; row < Rows; row++)
            {
                // Partial pivoting: the row at or below the current one with the largest absolute
                // value in this column becomes the pivot row.
                int maxRow = row;
                for (int tRow = row + 1; tRow < Rows; tRow++)
                {
                    if (Math.Abs(this[tRow, row]) > Math.Abs(this[maxRow, row]))
                        maxRow = tRow;
                }
                if (maxRow != row)
                {
                    SwapRows(maxRow, row);
                    foreach (Matrix matrix in matrices)
                        matrix.SwapRows(maxRow, row);
                }
                // A zero pivot leaves the column unreduced. Otherwise the pivot row is scaled to 1
                // and the column is cleared in every other row, above as well as below. Example:
                // [[0,2],[1,3]] swaps to [[1,3],[0,2]]. Row 0 already has a pivot of 1. Row 1 is
                // then scaled to [0,1], and 3 times it is subtracted from row 0, giving the
                // identity.
                if (!this[row, row].IsZero())
                {
                    double multiplicator = 1.0 / this[row, row];
                    MultiplyRow(row, multiplicator);
                    foreach (Matrix matrix in matrices)
                        matrix.MultiplyRow(row, multiplicator);

                    for (int tRow = 0; tRow < Rows; tRow++)
                    {
                        if (tRow == row)
                            continue;

                        multiplicator = -this[tRow, row];
                        SumRows(tRow, row, multiplicator);
                        foreach (Matrix matrix in matrices)
                            matrix.SumRows(tRow, row, multiplicator);
                    }
                }
            }
            return this;
        }

        /// <summary>Инверсия матрицы</summary>
        public Matrix Invert()
        {
            // The identity receives every row operation that reduces this matrix, so when every
            // pivot is non-zero it ends as the inverse. It then replaces this matrix's elements,
            // and the reduced form of the original is discarded.
            Matrix matrix = Identity(Rows);
            GaussJordanElimination(matrix);
            _matrix = matrix;
            return this;
        }
    }
}
