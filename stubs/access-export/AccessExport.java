// Stand-in for access-export-0.2.0.jar, the Access-to-SQLite converter that TELDEVIA_802x3xImporter (004 SharedLib)
// extracts from the DBManFitTest assembly and runs as `java -jar access-export-0.2.0.jar <in.mdb> <out.db>`.
// It copies every table of the Access file, with its rows, into a new SQLite file through mdbtools (mdb-tables,
// mdb-schema, mdb-export) and the sqlite3 shell, then prints "Tables: [A, B, ...]". On failure it writes the reason
// to standard error, which the importer takes as a failed conversion. Date/Time values are written in the form the
// importer's conversion contexts (AccessSQLiteContext) read them: epoch milliseconds (an INTEGER) for the dates
// (TESTDATE, DUEDATE, DATE), and "yyyy-MM-dd HH:mm:ss" text for TESTTIME, which they read as DATETIME.
import java.io.ByteArrayOutputStream;
import java.io.InputStream;
import java.io.OutputStream;
import java.nio.charset.StandardCharsets;
import java.util.ArrayList;
import java.util.List;
import java.util.regex.Matcher;
import java.util.regex.Pattern;

public class AccessExport {
    public static void main(String[] args) throws Exception {
        if (args.length != 2) {
            System.err.println("Usage: java -jar access-export-0.2.0.jar <in.mdb> <out.db>");
            System.exit(2);
        }
        List<String> tables = new ArrayList<>();
        for (String table : run(null, "mdb-tables", "-1", args[0]).split("\n")) {
            if (!table.trim().isEmpty()) {
                tables.add(table.trim());
            }
        }
        StringBuilder sql = new StringBuilder("BEGIN;\n");
        String schema = run(null, "mdb-schema", "--no-relations", args[0], "sqlite");
        sql.append(schema);
        for (String table : tables) {
            // mdb-export writes Date/Time values as "yyyy-MM-dd HH:mm:ss" text.
            sql.append(run(null, "mdb-export", "-I", "sqlite", args[0], table));
        }
        // The dates become epoch milliseconds (the text read as UTC, as the contexts read the integers back).
        String dateTable = null;
        Matcher column = Pattern.compile("CREATE TABLE `([^`]+)`|`([^`]+)`\\s+DateTime").matcher(schema);
        while (column.find()) {
            if (column.group(1) != null) {
                dateTable = column.group(1);
            } else if (!column.group(2).equalsIgnoreCase("TESTTIME")) {
                sql.append("UPDATE `" + dateTable + "` SET `" + column.group(2) + "` = CAST(strftime('%s', `" + column.group(2)
                        + "`) AS INTEGER) * 1000 WHERE `" + column.group(2) + "` IS NOT NULL;\n");
            }
        }
        sql.append("COMMIT;\n");
        // A file already at the output path is replaced, as the conversion makes a new one.
        java.nio.file.Files.deleteIfExists(java.nio.file.Paths.get(args[1]));
        run(sql.toString(), "sqlite3", "-bail", args[1]);
        System.out.println("Tables: " + tables);
    }

    /** Runs a command with the given standard input and returns its output; any failure ends the conversion. */
    static String run(String input, String... command) throws Exception {
        Process process;
        try {
            process = new ProcessBuilder(command).start();
        } catch (java.io.IOException e) {
            System.err.println(command[0] + " could not be started (mdbtools and sqlite3 are needed): " + e.getMessage());
            System.exit(1);
            return null;
        }
        ByteArrayOutputStream error = new ByteArrayOutputStream();
        Thread errorReader = new Thread(() -> copy(process.getErrorStream(), error));
        errorReader.start();
        try (OutputStream stdin = process.getOutputStream()) {
            if (input != null) {
                stdin.write(input.getBytes(StandardCharsets.UTF_8));
            }
        }
        ByteArrayOutputStream output = new ByteArrayOutputStream();
        copy(process.getInputStream(), output);
        errorReader.join();
        if (process.waitFor() != 0) {
            System.err.println(command[0] + " failed: " + error.toString("UTF-8").trim());
            System.exit(1);
        }
        return output.toString("UTF-8");
    }

    static void copy(InputStream from, ByteArrayOutputStream to) {
        try {
            from.transferTo(to);
        } catch (java.io.IOException e) {
            throw new RuntimeException(e);
        }
    }
}
