/*
 * Converts an EasyProgram to a compact byte array and back. Each instruction is written as its
 * opcode in one byte, then, for the opcodes that take one, its parameter in the matching
 * BinaryWriter encoding. Assemble and Disassemble must list the same opcodes with the same
 * parameter types, or later instructions would be read from the wrong offsets. Opcodes missing
 * from both switches are written as a lone byte and read back with no parameter.
 */
using System.Collections.Generic;
using System.IO;

namespace EasyScript {
    public static class EasyAssembler {
        public static byte[] Assemble(EasyProgram program) {
            using (var memoryStream = new MemoryStream()) {
                using (var binaryWriter = new BinaryWriter(memoryStream)) {
                    var count = program.Count;
                    for (var i = 0; i < count; i++) {
                        var instruction = program[i];
                        // The cast keeps only the low byte, so opcode values are assumed to fit in
                        // one byte.
                        binaryWriter.Write((byte)instruction.Opcode);
                        switch (instruction.Opcode) {
                            case EasyInstructionType.PUSH_STRING:
                            case EasyInstructionType.LOAD:
                            case EasyInstructionType.STORE:
                            case EasyInstructionType.CALL:
                            case EasyInstructionType.JMP:
                            case EasyInstructionType.JNT:
                            case EasyInstructionType.LABEL:
                            case EasyInstructionType.LOAD_ARRAY:
                            case EasyInstructionType.STORE_ARRAY:
                            case EasyInstructionType.PUSH_LSTRING:
                                // BinaryWriter length-prefixes strings, which lets the reader find
                                // where each one ends without a delimiter.
                                binaryWriter.Write((string)instruction.Parameter);
                                break;
                            case EasyInstructionType.PUSH_DOUBLE:
                                binaryWriter.Write((double)instruction.Parameter);
                                break;
                            case EasyInstructionType.PUSH_INT:
                                binaryWriter.Write((int)instruction.Parameter);
                                break;
                            case EasyInstructionType.PUSH_BOOL:
                                binaryWriter.Write((bool)instruction.Parameter);
                                break;
                        }
                    }
                }
                // The writer is disposed before ToArray is called, so all buffered output is
                // already in the memory stream.
                return memoryStream.ToArray();
            }
        }
        public static EasyProgram Disassemble(byte[] bytes) {
            var code = new List<EasyInstruction>();
            using (var memoryStream = new MemoryStream(bytes)) {
                using (var binaryReader = new BinaryReader(memoryStream)) {
                    // Reading stops once PeekChar reports no more data, so the instruction count
                    // does not need to be stored in the stream.
                    while (binaryReader.PeekChar() != -1) {
                        var instruction = new EasyInstruction();
                        // The opcode byte decides how many bytes of parameter follow. Reading must
                        // follow the same per-opcode layout that Assemble writes.
                        instruction.Opcode = (EasyInstructionType)binaryReader.ReadByte();
                        switch (instruction.Opcode) {
                            case EasyInstructionType.PUSH_STRING:
                            case EasyInstructionType.LOAD:
                            case EasyInstructionType.STORE:
                            case EasyInstructionType.CALL:
                            case EasyInstructionType.JMP:
                            case EasyInstructionType.JNT:
                            case EasyInstructionType.LABEL:
                            case EasyInstructionType.LOAD_ARRAY:
                            case EasyInstructionType.STORE_ARRAY:
                            case EasyInstructionType.PUSH_LSTRING:
                                instruction.Parameter = binaryReader.ReadString();
                                break;
                            case EasyInstructionType.PUSH_DOUBLE:
                                instruction.Parameter = binaryReader.ReadDouble();
                                break;
                            case EasyInstructionType.PUSH_INT:
                                instruction.Parameter = binaryReader.ReadInt32();
                                break;
                            case EasyInstructionType.PUSH_BOOL:
                                instruction.Parameter = binaryReader.ReadBoolean();
                                break;
                        }
                        code.Add(instruction);
                    }
                }
            }
            return new EasyProgram(code);
        }
    }
}
