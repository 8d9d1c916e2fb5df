namespace Helium.App.Helpers;

/// <summary>
/// Pure-C# ordinary-least-squares fit, no MathNet dependency. Solves the
/// normal equations <c>(XᵀX) b = Xᵀy</c> at a design matrix with one column
/// of 1.0 prepended (intercept) followed by feature columns. The fit comes
/// back as an intercept plus one weight per feature.
/// </summary>
/// <remarks>
/// Sufficient for small-p corpora; a tiny diagonal ridge guards the solve
/// against ill-conditioning under highly correlated features.
/// </remarks>
public static class LinearRegressionTrainer
{
    /// <param name="rowFeatures">List of feature rows, one per labelled track. Length = N.</param>
    /// <param name="labels">Ground-truth values aligned with <paramref name="rowFeatures"/>.</param>
    /// <param name="featureCount">Number of features (m). Each row must have exactly this many.</param>
    public static LinearFit Fit(
        IReadOnlyList<double[]> rowFeatures,
        IReadOnlyList<double> labels,
        int featureCount)
    {
        // Null lists are rejected here, but null rows inside rowFeatures are not checked and would
        // fail at the length test below.
        ArgumentNullException.ThrowIfNull(rowFeatures);
        ArgumentNullException.ThrowIfNull(labels);
        if (rowFeatures.Count != labels.Count)
        {
            throw new ArgumentException(
                "rowFeatures and labels must have matching length.");
        }
        // An empty corpus would make the mean and RMSE divide by zero, so it is refused up front.
        if (rowFeatures.Count == 0)
        {
            throw new ArgumentException("Need at least one sample to fit.");
        }

        var n = rowFeatures.Count;
        // Column 0 of the design is the intercept, so every coefficient index below is one past
        // its feature index: two features give p = 3 and coefficients [b0, w0, w1].
        var p = featureCount + 1; // intercept + features

        // Normal equations: A^T A (p×p) and A^T y (p).
        // A is n×p with A[i,0]=1 and A[i,j+1]=rowFeatures[i][j]. Building these
        // by hand avoids materialising the n×p design matrix.
        var ata = new double[p, p];
        var aty = new double[p];

        for (var i = 0; i < n; i++)
        {
            var row = rowFeatures[i];
            if (row.Length != featureCount)
            {
                throw new ArgumentException(
                    $"Row {i} has {row.Length} features, expected {featureCount}.");
            }
            var y = labels[i];

            // Only the upper triangle (k >= j) is accumulated, because XᵀX is symmetric; the
            // mirror loop below fills the rest.
            for (var j = 0; j < p; j++)
            {
                var aj = j == 0 ? 1d : row[j - 1];
                aty[j] += aj * y;
                for (var k = j; k < p; k++)
                {
                    var ak = k == 0 ? 1d : row[k - 1];
                    ata[j, k] += aj * ak;
                }
            }
        }

        // Mirror the upper triangle into the lower triangle so Cholesky can
        // read any [i,j].
        for (var j = 0; j < p; j++)
        {
            for (var k = 0; k < j; k++)
            {
                ata[j, k] = ata[k, j];
            }
        }

        // Add a tiny ridge to the diagonal of the feature block (not the
        // intercept) so the solve survives near-singularity caused by
        // correlated features. The constant is small enough not to materially
        // shift the fit when the system is well-conditioned.
        const double ridge = 1e-6;
        // Starting at 1 leaves the intercept unpenalised, so a constant offset in the labels is
        // never pulled toward zero.
        for (var j = 1; j < p; j++)
        {
            ata[j, j] += ridge;
        }

        // With fewer samples than columns and no ridge on the intercept, the system can still be
        // singular and this call throws InvalidOperationException to the caller.
        var coefficients = CholeskySolve(ata, aty, p);

        // R² + RMSE in a second pass over the data
        var sumSqResidual = 0d;
        var sumSqTotal = 0d;
        var meanLabel = 0d;
        foreach (var y in labels)
        {
            meanLabel += y;
        }
        // n is at least 1 here because of the emptiness check above.
        meanLabel /= n;

        for (var i = 0; i < n; i++)
        {
            var row = rowFeatures[i];
            var predicted = coefficients[0];
            for (var j = 0; j < featureCount; j++)
            {
                predicted += coefficients[j + 1] * row[j];
            }
            var residual = labels[i] - predicted;
            sumSqResidual += residual * residual;
            var deviation = labels[i] - meanLabel;
            sumSqTotal += deviation * deviation;
        }

        // When every label is identical there is no variance to explain, so R² is reported as 0
        // rather than dividing by zero.
        var r2 = sumSqTotal > 0d ? 1d - sumSqResidual / sumSqTotal : 0d;
        // RMSE divides by n, not by n - p, so it is the plain in-sample error without a
        // degrees-of-freedom correction.
        var rmse = Math.Sqrt(sumSqResidual / n);

        var weights = new double[featureCount];
        for (var i = 0; i < featureCount; i++)
        {
            weights[i] = coefficients[i + 1];
        }

        return new LinearFit(coefficients[0], weights, r2, rmse, n);
    }

    /// <summary>
    /// Hand-rolled Cholesky decomposition + forward/back substitution. The
    /// normal equations are positive-definite by construction (assuming
    /// non-singular design), so this solves them in O(p³) with p small.
    /// </summary>
    private static double[] CholeskySolve(double[,] a, double[] b, int p)
    {
        // Cholesky: A = L L^T, L lower-triangular.
        var l = new double[p, p];
        for (var i = 0; i < p; i++)
        {
            for (var j = 0; j <= i; j++)
            {
                // Standard Cholesky–Banachiewicz order: row i of L is built left to right, and
                // each entry uses only L values from earlier rows or columns.
                var sum = a[i, j];
                for (var k = 0; k < j; k++)
                {
                    sum -= l[i, k] * l[j, k];
                }
                if (i == j)
                {
                    // A zero or negative pivot means the matrix is not positive definite, for
                    // example from a zero-variance intercept column combined with NaN features;
                    // taking Math.Sqrt of it would silently produce NaN.
                    if (sum <= 0)
                    {
                        throw new InvalidOperationException(
                            "Cholesky failure: matrix not positive definite.");
                    }
                    l[i, j] = Math.Sqrt(sum);
                }
                else
                {
                    l[i, j] = sum / l[j, j];
                }
            }
        }

        // Forward substitution: L y = b
        var y = new double[p];
        for (var i = 0; i < p; i++)
        {
            var sum = b[i];
            for (var k = 0; k < i; k++)
            {
                sum -= l[i, k] * y[k];
            }
            y[i] = sum / l[i, i];
        }

        // Back substitution: L^T x = y
        var fcoeff = new double[p];
        for (var i = p - 1; i >= 0; i--)
        {
            var sum = y[i];
            for (var k = i + 1; k < p; k++)
            {
                // The transpose is read as l[k, i] instead of building Lᵀ, so no second matrix is
                // allocated.
                sum -= l[k, i] * fcoeff[k];
            }
            fcoeff[i] = sum / l[i, i];
        }

        return fcoeff;
    }
}

/// <summary>
/// Result of a linear-regression fit.
/// </summary>
public sealed record LinearFit(
    double Intercept,
    double[] Weights,
    double R2,
    double Rmse,
    int SampleCount);
