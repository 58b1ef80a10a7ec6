// Stand-in for an Entity Framework 6 provider for SQLite: SQL text for the command trees that the project's own queries and saves make.
// A relation is a SELECT (or a table) whose columns hold the leaves of its element type, each leaf named by its dotted property path.
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Globalization;
using System.Linq;
using Column = System.Collections.Generic.KeyValuePair<string, string>;

namespace System.Data.SQLite.EF6
{
    internal sealed class SqlGenerator
    {
        private sealed class Relation
        {
            public string Sql;
            public bool IsTable;
            public List<Column> Columns = new List<Column>();

            public string From(string alias) => (IsTable ? Sql : "(" + Sql + ")") + " AS " + Quote(alias);
        }

        private sealed class Scope
        {
            public string Alias;
            public Relation Relation;
        }

        private static readonly Dictionary<DbExpressionKind, string> Operators = new Dictionary<DbExpressionKind, string>
        {
            { DbExpressionKind.Equals, " = " }, { DbExpressionKind.NotEquals, " <> " },
            { DbExpressionKind.LessThan, " < " }, { DbExpressionKind.LessThanOrEquals, " <= " },
            { DbExpressionKind.GreaterThan, " > " }, { DbExpressionKind.GreaterThanOrEquals, " >= " },
            { DbExpressionKind.And, " AND " }, { DbExpressionKind.Or, " OR " },
            { DbExpressionKind.InnerJoin, " INNER JOIN " }, { DbExpressionKind.LeftOuterJoin, " LEFT OUTER JOIN " }
        };

        private readonly DbCommand _command = new SQLiteCommand();
        private readonly Dictionary<string, Scope> _variables = new Dictionary<string, Scope>();
        private int _names;

        public static DbCommand CreateCommand(DbCommandTree tree)
        {
            var generator = new SqlGenerator();
            foreach (var parameter in tree.Parameters)
            {
                // Each tree parameter gets only a name and a null value, with no DbType or size,
                // whereas the real provider also sets the parameter's type from its metadata.
                generator.AddParameter(parameter.Key, null);
            }
            generator._command.CommandText = generator.Statement(tree);
            return generator._command;
        }

        private string Statement(DbCommandTree tree)
        {
            switch (tree)
            {
                case DbQueryCommandTree query:
                    var relation = Rel(query.Query);
                    return query.Query is DbProjectExpression
                        ? relation.Sql
                        : "SELECT " + string.Join(", ", relation.Columns.Select(c => Quote(c.Value))) + " FROM " + relation.From(NewName());
                case DbInsertCommandTree insert:
                    var table = Target(insert.Target);
                    var sets = insert.SetClauses.Cast<DbSetClause>().ToList();
                    return "INSERT INTO " + table + " (" + string.Join(", ", sets.Select(s => Scalar(s.Property))) + ") VALUES ("
                        + string.Join(", ", sets.Select(s => Scalar(s.Value))) + ")" + Returning(insert.Returning);
                case DbUpdateCommandTree update:
                    return "UPDATE " + Target(update.Target) + " SET "
                        + string.Join(", ", update.SetClauses.Cast<DbSetClause>().Select(s => Scalar(s.Property) + " = " + Scalar(s.Value)))
                        + " WHERE " + Scalar(update.Predicate);
                case DbDeleteCommandTree delete:
                    return "DELETE FROM " + Target(delete.Target) + " WHERE " + Scalar(delete.Predicate);
                default:
                    throw new NotSupportedException(tree.CommandTreeKind.ToString());
            }
        }

        private string Target(DbExpressionBinding target)
        {
            var table = Table(((DbScanExpression)target.Expression).Target);
            _variables[target.VariableName] = new Scope { Relation = table };
            return table.Sql;
        }

        private string Returning(DbExpression returning)
        {
            if (returning == null) return "";
            var columns = new List<Column>();
            Expand(returning, "", columns);
            // Store-generated values are read back with a RETURNING clause in this stub; the real
            // provider instead appends a separate SELECT of those columns for the row matched by
            // last_insert_rowid().
            return " RETURNING " + string.Join(", ", columns.Select(c => c.Value + " AS " + Quote(c.Key)));
        }

        private Relation Rel(DbExpression e)
        {
            switch (e)
            {
                case DbScanExpression scan:
                    return Table(scan.Target);
                case DbFilterExpression filter:
                    return Filter(filter);
                case DbSortExpression sort:
                    return Sorted(sort, "");
                case DbLimitExpression limit:
                    var suffix = " LIMIT " + Scalar(limit.Limit);
                    if (limit.Argument is DbSortExpression sorted) return Sorted(sorted, suffix);
                    return SelectAll(Rel(limit.Argument), NewName(), suffix);
                case DbProjectExpression project:
                    return Project(project);
                case DbJoinExpression join:
                    return Join(new[] { join.Left, join.Right }, Operators[join.ExpressionKind], join.JoinCondition);
                case DbGroupByExpression group:
                    return GroupBy(group);
                default:
                    // Any other relational expression, such as Distinct, Skip, CrossJoin or a set
                    // operation like Union, throws NotSupportedException in this stub, while the
                    // real provider translates these into SQL.
                    throw new NotSupportedException("SQLite provider: " + e.ExpressionKind);
            }
        }

        private Relation Table(EntitySetBase set)
        {
            var relation = new Relation { Sql = Quote(((EntitySet)set).Table ?? set.Name), IsTable = true };
            foreach (var property in set.ElementType.Members.OfType<EdmProperty>())
            {
                relation.Columns.Add(new Column(property.Name, property.Name));
            }
            return relation;
        }

        private Relation Filter(DbFilterExpression filter)
        {
            var relation = Rel(filter.Input.Expression);
            var alias = NewName();
            var where = InScope(() => Scalar(filter.Predicate), (filter.Input.VariableName, new Scope { Alias = alias, Relation = relation }));
            return SelectAll(relation, alias, " WHERE " + where);
        }

        private Relation Sorted(DbSortExpression sort, string suffix)
        {
            var relation = Rel(sort.Input.Expression);
            var alias = NewName();
            var keys = InScope(() => string.Join(", ", sort.SortOrder.Select(k => Scalar(k.Expression) + (k.Ascending ? "" : " DESC"))),
                (sort.Input.VariableName, new Scope { Alias = alias, Relation = relation }));
            return SelectAll(relation, alias, " ORDER BY " + keys + suffix);
        }

        private static Relation SelectAll(Relation relation, string alias, string clauses)
            => new Relation { Sql = "SELECT * FROM " + relation.From(alias) + clauses, Columns = relation.Columns };

        private Relation Project(DbProjectExpression project)
        {
            var input = Rel(project.Input.Expression);
            var alias = NewName();
            var columns = new List<Column>();
            InScope(() => { Expand(project.Projection, "", columns); return ""; }, (project.Input.VariableName, new Scope { Alias = alias, Relation = input }));
            return Selecting(columns, " FROM " + input.From(alias));
        }

        private Relation Join(IList<DbExpressionBinding> inputs, string joining, DbExpression condition)
        {
            var bindings = new List<(string, Scope)>();
            var columns = new List<Column>();
            var from = new List<string>();
            foreach (var input in inputs)
            {
                var scope = new Scope { Alias = NewName(), Relation = Rel(input.Expression) };
                bindings.Add((input.VariableName, scope));
                from.Add(scope.Relation.From(scope.Alias));
                columns.AddRange(scope.Relation.Columns.Select(c => new Column(Path(input.VariableName, c.Key), ColumnOf(scope, c.Value))));
            }
            return Selecting(columns, " FROM " + string.Join(joining, from) + " ON " + InScope(() => Scalar(condition), bindings.ToArray()));
        }

        private Relation GroupBy(DbGroupByExpression group)
        {
            var input = Rel(group.Input.Expression);
            var scope = new Scope { Alias = NewName(), Relation = input };
            var names = ((RowType)((CollectionType)group.ResultType.EdmType).TypeUsage.EdmType).Properties;
            var keys = new List<string>();
            var columns = new List<Column>();
            InScope(() =>
            {
                keys.AddRange(group.Keys.Select(Scalar));
                columns.AddRange(keys.Select((k, i) => new Column(names[i].Name, k)));
                foreach (DbFunctionAggregate aggregate in group.Aggregates)
                {
                    var sql = aggregate.Function.Name.ToUpperInvariant() + "(" + string.Join(", ", aggregate.Arguments.Select(Scalar)) + ")";
                    columns.Add(new Column(names[columns.Count].Name, sql));
                }
                return "";
            }, (group.Input.VariableName, scope), (group.Input.GroupVariableName, scope));
            return Selecting(columns, " FROM " + input.From(scope.Alias) + " GROUP BY " + string.Join(", ", keys));
        }

        private Relation Selecting(List<Column> columns, string from)
        {
            var relation = new Relation();
            var select = new List<string>();
            foreach (var column in columns)
            {
                var name = "c" + ++_names;
                select.Add(column.Value + " AS " + Quote(name));
                relation.Columns.Add(new Column(column.Key, name));
            }
            relation.Sql = "SELECT " + string.Join(", ", select) + from;
            return relation;
        }

        // The leaves of a structured value as (path, SQL) pairs, in the order of its type's properties
        private void Expand(DbExpression e, string prefix, List<Column> columns)
        {
            if (e is DbNewInstanceExpression instance)
            {
                var properties = ((StructuralType)instance.ResultType.EdmType).Members.OfType<EdmProperty>().ToList();
                for (var i = 0; i < instance.Arguments.Count; i++)
                {
                    Expand(instance.Arguments[i], Path(prefix, properties[i].Name), columns);
                }
            }
            else if (!(e.ResultType.EdmType is PrimitiveType) && (e is DbPropertyExpression || e is DbVariableReferenceExpression))
            {
                var (scope, path) = Resolve(e);
                foreach (var column in scope.Relation.Columns.Where(c => path == "" || c.Key.StartsWith(path + ".")))
                {
                    columns.Add(new Column(Path(prefix, column.Key.Substring(path == "" ? 0 : path.Length + 1)), ColumnOf(scope, column.Value)));
                }
            }
            else
            {
                columns.Add(new Column(prefix, Scalar(e)));
            }
        }

        private string Scalar(DbExpression e)
        {
            switch (e)
            {
                case DbConstantExpression constant:
                    return Constant(constant.Value);
                case DbNullExpression _:
                    return "NULL";
                case DbParameterReferenceExpression parameter:
                    return "@" + parameter.ParameterName;
                case DbPropertyExpression _:
                case DbVariableReferenceExpression _:
                    var (scope, path) = Resolve(e);
                    var column = scope.Relation.Columns.FirstOrDefault(c => c.Key == path);
                    if (column.Value == null) throw new NotSupportedException("SQLite provider: no column for " + path);
                    return ColumnOf(scope, column.Value);
                case DbBinaryExpression binary:
                    return "(" + Scalar(binary.Left) + Operators[e.ExpressionKind] + Scalar(binary.Right) + ")";
                case DbNotExpression not:
                    return "(NOT " + Scalar(not.Argument) + ")";
                case DbIsNullExpression isNull:
                    return "(" + Scalar(isNull.Argument) + " IS NULL)";
                case DbCaseExpression @case:
                    return "(CASE" + string.Concat(@case.When.Select((w, i) => " WHEN " + Scalar(w) + " THEN " + Scalar(@case.Then[i]))) + " ELSE " + Scalar(@case.Else) + " END)";
                // Only casts to Int32 are translated here; a cast to any other type falls through
                // to the default case and throws, whereas the real provider translates casts to
                // other primitive types as well.
                case DbCastExpression cast when ((PrimitiveType)cast.ResultType.EdmType).PrimitiveTypeKind == PrimitiveTypeKind.Int32:
                    return "CAST(" + Scalar(cast.Argument) + " AS INTEGER)";
                case DbFunctionExpression function when function.Function.NamespaceName == "Edm" && function.Function.Name == "ToUpper":
                    return "UPPER(" + Scalar(function.Arguments[0]) + ")";
                case DbFunctionExpression function when function.Function.NamespaceName == "Edm" && function.Function.Name == "IndexOf":
                    return "instr(" + Scalar(function.Arguments[1]) + ", " + Scalar(function.Arguments[0]) + ")";
                default:
                    // Arithmetic operators, LIKE and most canonical functions reach this case and
                    // throw in this stub, unlike the real provider, which turns them into SQL.
                    throw new NotSupportedException("SQLite provider: " + e.ExpressionKind + (e is DbFunctionExpression f ? " " + f.Function.FullName : ""));
            }
        }

        private string Constant(object value)
        {
            switch (value)
            {
                case bool b:
                    return b ? "1" : "0";
                case byte _:
                case short _:
                case int _:
                case long _:
                case decimal _:
                case double _:
                    return ((IFormattable)value).ToString(null, CultureInfo.InvariantCulture);
                default:
                    var name = "cp" + _command.Parameters.Count;
                    AddParameter(name, value);
                    return "@" + name;
            }
        }

        private void AddParameter(string name, object value)
        {
            var parameter = _command.CreateParameter();
            parameter.ParameterName = name;
            parameter.Value = value;
            _command.Parameters.Add(parameter);
        }

        private (Scope, string) Resolve(DbExpression e)
        {
            var names = new List<string>();
            for (; e is DbPropertyExpression property; e = property.Instance)
            {
                names.Insert(0, property.Property.Name);
            }
            return (_variables[((DbVariableReferenceExpression)e).VariableName], string.Join(".", names));
        }

        private string InScope(Func<string> body, params (string Name, Scope Scope)[] bindings)
        {
            var previous = bindings.Select(b => _variables.TryGetValue(b.Name, out var s) ? s : null).ToList();
            foreach (var binding in bindings) _variables[binding.Name] = binding.Scope;
            try
            {
                return body();
            }
            finally
            {
                for (var i = 0; i < bindings.Length; i++)
                {
                    if (previous[i] == null) _variables.Remove(bindings[i].Name);
                    else _variables[bindings[i].Name] = previous[i];
                }
            }
        }

        private string NewName() => "t" + ++_names;

        private static string ColumnOf(Scope scope, string column) => (scope.Alias == null ? "" : Quote(scope.Alias) + ".") + Quote(column);

        private static string Path(string prefix, string name) => prefix == "" ? name : name == "" ? prefix : prefix + "." + name;

        private static string Quote(string name) => "\"" + name.Replace("\"", "\"\"") + "\"";
    }
}
